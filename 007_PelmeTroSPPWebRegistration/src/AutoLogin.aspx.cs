/*
 * Signs a user in from a link that carries a user ID and a one-time token, then sends the browser
 * on to a target page. Page_Load reads the trimmed request values through the three properties and
 * loads the user. It calls Quit whenever the ID or token is missing, the user has no name, or the
 * token differs from the stored one. A matching token is replaced with a new GUID and saved before
 * sign-in, so the same link cannot match twice.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PelmeTro.SPP.Common;
using PelmeTro.SPP.Data;

namespace PelmeTro.SPP.WebRegistration
{
    public partial class AutoLogin : System.Web.UI.Page
    {
        /// <summary>
        /// Request[...] looks through the query string, form, cookies and server variables; a
        /// missing value comes back as an empty string, never null.
        /// </summary>
        string Token
        {
            get
            {
                if (Request["Token"] != null)
                {
                    return Request["Token"].Trim();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        string ID
        {
            get
            {
                if (Request["ID"] != null)
                {
                    return Request["ID"].Trim();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        string RedirectUrl
        {
            get
            {
                if (Request["RedirectUrl"] != null)
                {
                    return Request["RedirectUrl"].Trim();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            string sUrl = string.Empty;

            // Quit redirects with Response.Redirect(string), which ends the request, so the code
            // below does not run for a rejected link.
            if (ID == string.Empty || Token == string.Empty)
            {
                Quit();
            }

            User u = PelmeTro.SPP.Data.User.byID(ID);
            // An empty name is taken to mean no such user.
            if (u.Name == "")
            {
                Quit();
            }

            if (u.ActivateToken != Token)
            {
                Quit();
            }

            // Replacing the token before signing in makes the link one-use: a replay fails the
            // comparison above.
            u.ActivateToken = System.Guid.NewGuid().ToString();
            u.Save();

            // With no RedirectUrl the target is the user's site root; for example, UrlFriendlyName
            // "acme" gives "/acme".
            if (RedirectUrl == string.Empty)
            {
                sUrl = "/" + u.SiteInformation.UrlFriendlyName;
            }
            else
            {
                sUrl = RedirectUrl;
            }

            // On a successful sign-in the user cache is reloaded and a script moves the browser,
            // with the URL encoded as a JavaScript string; otherwise a plain redirect goes to the
            // same URL without a sign-in.
            if (Utils.AutoAuthenticate(u.Name, u.PasswordClearTxt))
            {
                PelmeTro.SPP.Data.User.ReloadCache();
                Response.Write("<script type=\"text/javascript\"> window.location.href = \"" + HttpUtility.JavaScriptStringEncode(sUrl) +  "\";</script>");
            }
            else
            {
                Response.Redirect(sUrl);
            }
        }

        public void Quit()
        {
            Response.Redirect("Registration.aspx");
            Response.End();
        }
    }
}
