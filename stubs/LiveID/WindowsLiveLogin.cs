// Stand-in for the Windows Live ID sign-in SDK class (a sign-in service, not rebuilt here).
// The stand-in sign-in page (pages/login.htm) posts action=login and a token that names the Live
// user; ProcessLogin turns that post into a User, and GetClearCookieResponse answers with a small image.
using System;
using System.Collections.Specialized;

namespace PelmeTro.SPP.Security.LiveID
{
    public class WindowsLiveLogin
    {
        // a transparent 1x1 GIF
        private static readonly byte[] ClearCookieGif = Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7");

        public WindowsLiveLogin(bool loadAppSettings) { }

        public User ProcessLogin(NameValueCollection query)
        {
            if (query == null || query["action"] != "login") return null;
            string token = (query["stoken"] ?? "").Trim();
            if (token.Length == 0) return null;
            return new User(token, token, query["persist"] == "1");
        }

        public void GetClearCookieResponse(out string type, out byte[] content)
        {
            type = "image/gif";
            content = ClearCookieGif;
        }

        public class User
        {
            public User(string id, string token, bool usePersistentCookie)
            {
                Id = id;
                Token = token;
                UsePersistentCookie = usePersistentCookie;
            }

            public string Id { get; private set; }
            public string Token { get; private set; }
            public bool UsePersistentCookie { get; private set; }
        }
    }
}
