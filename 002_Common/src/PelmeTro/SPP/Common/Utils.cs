/*
 * Groups static helpers for the SPP site: password generation, encryption through RSACryptography
 * keyed by the Crypto app setting, URL building from app settings, page objects and site names,
 * and forms sign-in. None keep state between calls; each reads configuration or the current HTTP
 * context when called.
 */
using System;
using System.Configuration;
using System.Web.Security;
using Microsoft.SharePoint;
using Mint.Common.Security;
using Microsoft.SharePoint.Publishing;
using System.Text.RegularExpressions;

namespace PelmeTro.SPP.Common
{
    public static class Utils
    {
        // generates a random password
        public static string GeneratePassword()
        {
            // takes the first 8 characters of a new guid
            string password = Guid.NewGuid().ToString().Replace("-", "");
            // A GUID without dashes has 32 hex digits, so the result is 8 characters drawn from
            // 0-9 and a-f.
            return password.Substring(0, 8);
        }

        //Encrypt and Decrypt

        public static string Encrypt(string data)
        {
            // Each call builds and disposes a new RSACryptography from the Crypto app setting.
            using (RSACryptography rsa = new RSACryptography(ConfigurationManager.AppSettings["Crypto"]))
            {
                return rsa.Encrypt(data);
            }
        }

        public static string Decrypt(string data)
        {
            using (RSACryptography rsa = new RSACryptography(ConfigurationManager.AppSettings["Crypto"]))
            {
                return rsa.Decrypt(data);
            }
        }

        public static string SiteActivationUrl(string userId)
        {
            return string.Format("{0}?ID={1}", ConfigurationManager.AppSettings["SiteActivationUrl"], userId);
        }

        public static bool AutoAuthenticate(string sUserName, string sPassword)
        {
            if (Membership.ValidateUser(sUserName, sPassword))
            {
                // The cookie is persistent but only applies to later requests, so the current
                // request's User is also set, with no roles.
                FormsAuthentication.SetAuthCookie(sUserName, true);
                System.Web.HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(sUserName, "Forms"), new string[0]);
                return true;
            }
            return false;
        }

        public enum SystemPages
        {
            CreatePage = 1,
            PageSettings = 2,
            AreaNavigation = 3
        }

        public static string getSystemPageUrl(SystemPages systemPage, PublishingPage currentPage)
        {
            string url = string.Empty;
            string parameter = string.Empty;
            switch (systemPage)
            {
                case SystemPages.CreatePage:
                    url = currentPage.PublishingWeb.Url + Constants.NEW_PAGE_URL;
                    parameter = "?CancelSource=" + currentPage.Uri.ToString();
                    break;
                case SystemPages.PageSettings:
                    url = currentPage.PublishingWeb.Url + Constants.SETTINGS_PAGE_URL;
                    // PageSettings passes the page URI as both Source and CancelSource, and the
                    // list item ID as Page.
                    parameter = "?Source=" +
                        currentPage.Uri.ToString() +
                        "&CancelSource=" +
                        currentPage.Uri.ToString() +
                        "&Page=" +
                        currentPage.ListItem.ID;
                    break;
                case SystemPages.AreaNavigation:
                    url = new Uri(currentPage.Uri, Constants.NAVIGATION_PAGE_URL).ToString();
                    break;
            }
            // A SystemPages value not listed in the switch returns an empty string.
            return url + parameter;

        }
        public static string FormatStringForUrl(string siteName)
        {
            string invalidCharacters = @"[\\\/:\*\?""'<>|#~!@$%^&*(){}]";
            Regex invalidCharactersRegex = new Regex(invalidCharacters);

            // Example: "My Site #1!" loses # and ! here and then its spaces, giving "MySite1".
            string newName = invalidCharactersRegex.Replace(siteName, "");
            newName = newName.Replace(" ", "");

            return newName;
        }
    }
}
