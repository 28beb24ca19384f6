/*
 * Lets the signed-in user change their password. On first load it sends Live ID users to the
 * LiveIDAdminUrl setting and otherwise shows the cached user's e-mail address. Button1 checks the
 * current password, saves the encrypted new one and clears the change-required flag. It then
 * reloads the user cache and reuses Button2's handler, which redirects to the user's site home
 * page.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PelmeTro.SPP.Common;

namespace PelmeTro.SPP.CustomPages.Settings
{
    public partial class ChangePWD : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Attached on every request: a post-back's Click is raised after Load, and it reaches
            // only the handlers added by then.
            this.Button1.Click += new EventHandler(this.Button1_Click);
            this.Button2.Click += new EventHandler(this.Button2_Click);

            if (!this.Page.IsPostBack)
            {
                Data.User user = Data.User.FromCache();

                if (user.IsLiveID)
                {
                    Page.Response.Redirect(ConfigurationManager.AppSettings["LiveIDAdminUrl"]);
                    return;
                }

                Label1.Text = user.EmailAddress;                                
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            try
            {
                lblError.Visible = true;
                if (!Page.IsValid)
                {
                    return;
                }

                Data.User user = Data.User.FromCache();

                // Ordinal, so the current password must match the stored clear text exactly, case
                // included.
                if (!string.Equals(user.PasswordClearTxt, txtPassword.Text, StringComparison.Ordinal))
                {
                    throw new DisplayException("Password supplied is invalid");
                }

                user.Password = Utils.Encrypt(txtConfirm.Text);
                user.PasswordChange = false;
                user.Save();

                // Reloaded after Save so that the FromCache call in Button2_Click sees the saved
                // user.
                PelmeTro.SPP.Data.User.ReloadCache();

                lblError.Text = "Password updated.";               

                Button2_Click(null, null);                              
            }
            catch (DisplayException ex)
            {
                this.lblError.Text = "Error : " + ex.Message;
            }
            catch (Exception ex)
            {
                PelmeTro.SPP.Common.ExceptionManager.LogException(ex);
            }
        }

        protected void Button2_Click(object sender, EventArgs e)
        {
            string redirectBase = ConfigurationManager.AppSettings["RedirectURL"];

            // When UrlFriendlyName is "shop", a setting of "base" or "base/" both give
            // "base/shop/Pages/Home.aspx", with no doubled slash.
            redirectBase = redirectBase + (redirectBase.EndsWith("/") ? "" : "/") + Data.User.FromCache().SiteInformation.UrlFriendlyName + "/Pages/Home.aspx";

            Response.Redirect(redirectBase);
        }
    }
}
