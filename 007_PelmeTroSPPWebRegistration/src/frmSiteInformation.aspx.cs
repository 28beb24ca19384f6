/*
 * Second registration step: choosing the site name, theme and font for the user held in the cache.
 * Page_Load lets in only an ID equal to the session value "SPP:RegID" and loads that user into a
 * field for both buttons. Button1 rejects a taken site name, writes the choices back to the cache
 * and goes to RegSummary. Button2 returns to the first step with the ID. Nothing here is saved to
 * the store; the summary page saves.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using PelmeTro.SPP.Data.Cache;
using PelmeTro.SPP.Data;
using PelmeTro.SPP.Common;
using PelmeTro.SPP.WebControls;

namespace PelmeTro.SPP.WebRegistration
{
    public partial class frmSiteInformation : System.Web.UI.Page
    {
        #region Fields
        /// <summary>
        /// Set in Page_Load on each request; click handlers run later in the postback, so it is
        /// loaded by then.
        /// </summary>
        User user;
        #endregion

        #region Page Events
        protected override void OnInit(EventArgs e)
        {
            // The selectors get their source folders and preview controls before base.OnInit runs.
            SPPThemeSelector1.SPThemeLocation = ConfigurationManager.AppSettings["Themes"];
            SPPFontSelector1.FontLocation = ConfigurationManager.AppSettings["Fonts"];
            SPPThemeSelector1.ImageDisplay = Image1;
            SPPThemeSelector1.DescriptionDisplay = Label1;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Button1.Click += new EventHandler(Button1_Click);
            Button2.Click += new EventHandler(Button2_Click);

            if (Request["ID"] == null || Request["ID"] != (string)Session["SPP:RegID"])
            {
                Response.Redirect("Registration.aspx");
            }
            else
            {
                user = Engine.Get<User>("user:" + Request["ID"]);


                if (!Page.IsPostBack)
                {
                    // A blank or whitespace-only name is shown as empty.
                    txtSite.Text = (user.SiteInformation.Name.Trim() == "") ? "" : user.SiteInformation.Name;
                    SPPFontSelector1.Font = user.SiteInformation.Font;
                    SPPThemeSelector1.Theme = user.SiteInformation.Theme;
                }

            }
        }
        #endregion

        #region Events

        protected void Button2_Click(object sender, EventArgs e)
        {
            Response.Redirect("Registration.aspx?ID=" + user.UserID);
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            try
            {
                lblError.Visible = false;
                // Any existing site with the typed name blocks the step.
                if (PelmeTro.SPP.Data.SiteInformation.Exists(txtSite.Text))
                {
                    throw new DisplayException("Site name already Taken.");
                }

                user.SiteInformation.Name = txtSite.Text;
                user.SiteInformation.Theme = SPPThemeSelector1.Theme;
                user.SiteInformation.Font = SPPFontSelector1.Font;

                Engine.Add("user:" + user.UserID, user);

                Response.Redirect("RegSummary.aspx?ID=" + user.UserID);

            }
            catch (DisplayException ex)
            {
                lblError.Text = "Error : " + ex.Message;
                lblError.Visible = true;
            }
            catch (Exception ex)
            {
                ExceptionManager.LogException(ex);
            }
        }
        #endregion
    }
}
