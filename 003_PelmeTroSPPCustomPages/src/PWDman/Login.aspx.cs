/*
 * Sends signed-in users of the password management site to an auto-login address that carries
 * their ID and activation token. Page_Load forwards a visitor who is already authenticated, and on
 * a first GET it forwards visitors flagged by a Windows Live cookie. The Login control's LoggedIn
 * event hands off the same way after a fresh sign-in. Both sign-in paths go through Go, which
 * builds the query string.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using System.Configuration;

namespace PelmeTro.SPP.CustomPages.PWDman
{
    public partial class Login : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            // Attached on every request, postbacks included, because handlers added in code are
            // not kept between requests.
            Login1.LoggedIn += new EventHandler(Login1_LoggedIn);

            HyperLink3.NavigateUrl = System.Configuration.ConfigurationManager.AppSettings["LiveIDUrl"];

            // Response.Redirect inside Go ends the response, so an authenticated visitor never
            // reaches the cookie check below.
            if (User.Identity.IsAuthenticated)
            {
                Data.User user = Data.User.byEmail(User.Identity.Name);
                Go(user);
            }

            if (!this.Page.IsPostBack)
            {

                System.Web.HttpCookie cookie = this.Page.Request.Cookies["SPP:UserReg"];

                if (cookie != null)
                {
                    if (cookie.Values["WindowsLive"] == "1") //If a user tries to log in through AD instead of WindowsLive, should be automatically redirected to LiveID
                    {
                        Response.Redirect(System.Configuration.ConfigurationManager.AppSettings["LiveIDUrl"]);
                    }
                }

            }
        }

        private void Login1_LoggedIn(object sender, EventArgs e)
        {
            Data.User user = Data.User.byEmail(Login1.UserName);
            Go(user);
        }

        private void Go(Data.User user)
        {
            string redirectBase = ConfigurationManager.AppSettings["RedirectURL"];
            string goURL = ConfigurationManager.AppSettings["AutoLoginURL"];
            string query = string.Empty;

            // A user with a blank name gets no query, so the redirect goes to the bare
            // AutoLoginURL.
            if (user.Name.Trim() != "")
            {

                if (user.PasswordChange)
                {
                    // Example: RedirectURL "portal" and UrlFriendlyName "team1" give
                    // RedirectUrl=portal/team1/Pages/Custom/ChangePWD.aspx; the slash is added
                    // only when the base lacks one.
                    query = String.Format("?ID={0}&Token={1}&RedirectUrl={2}",
                        user.UserID,
                        user.ActivateToken,
                        redirectBase + (redirectBase.EndsWith("/") ? "" : "/") + user.SiteInformation.UrlFriendlyName + "/Pages/Custom/ChangePWD.aspx");
                }
                else
                {
                    query = string.Format("?ID={0}&Token={1}", user.UserID, user.ActivateToken);
                }

            }
           

           goURL += query ;

            Response.Redirect(goURL);
        }
    }
}
