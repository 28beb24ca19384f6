/*
 * Shows a sign-out link button only to logged-in users. On click it reads the SPP:UserReg cookie,
 * ends the forms authentication session and then redirects. The target is the LiveIDLogoutUrl app
 * setting when the cookie's WindowsLive value is "1", and the forms login page otherwise.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Configuration;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Portal.WebControls;


namespace PelmeTro.SPP.WebControls
{
    public class SignOut : BaseWebControl
    {
        private LinkButton _lnkSignout;

        public string Text {
            get { return _lnkSignout.Text; }
            set { _lnkSignout.Text = value; }
        }
        public SignOut()
        {
            _lnkSignout = new LinkButton();
            _lnkSignout.Click += new EventHandler(lnkSignout_Click);            
        }

        protected override void CreateChildControls()
        {
            if (UserLoggedIn)
            {
                this.Controls.Add(_lnkSignout);
            }
            base.CreateChildControls();
        }

        private void lnkSignout_Click(object sender, EventArgs e)
        {
            // The cookie is read before SignOut so its value is available for choosing the
            // redirect.
            HttpCookie userRegCookie = this.Page.Request.Cookies[@"SPP:UserReg"];
            FormsAuthentication.SignOut();
            
            // A missing cookie, or any WindowsLive value other than "1", leads to the login page.
            if (userRegCookie != null && userRegCookie.Values["WindowsLive"] == "1")
            {
                this.Page.Response.Redirect(ConfigurationManager.AppSettings["LiveIDLogoutUrl"]);
            }
            else
            {
                FormsAuthentication.RedirectToLoginPage();
            }
        }
    }
}
