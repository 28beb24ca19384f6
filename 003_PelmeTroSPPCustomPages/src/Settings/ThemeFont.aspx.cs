/*
 * Lets the current user pick a theme and a font for their site, then saves the choice and applies
 * the theme. OnInit points both selectors at configured locations, and Page_Load fills them from
 * the cached user on the first GET. Button1 saves the choice and reapplies the theme, and Button2
 * returns to the site's home page.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PelmeTro.SPP.WebControls;
using System.ServiceModel;
using PelmeTro.SPP.Common;

namespace PelmeTro.SPP.CustomPages.Settings
{
    public partial class ThemeFont : System.Web.UI.Page
    {
        /// <summary>
        /// Set before base.OnInit raises the Init event; the theme selector shows its preview in
        /// Image1 and its description in Label1.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.SPPThemeSelector1.SPThemeLocation = ConfigurationManager.AppSettings["Themes"];
            this.SPPFontSelector1.FontLocation = ConfigurationManager.AppSettings["Fonts"];
            this.SPPThemeSelector1.ImageDisplay = this.Image1;
            this.SPPThemeSelector1.DescriptionDisplay = this.Label1;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Button1.Click += new EventHandler(Button1_Click);
            this.Button2.Click += new EventHandler(Button2_Click);

            // Done only on first load, so the selections a user makes survive the postback from
            // Button1.
            if (!this.Page.IsPostBack)
            {
                Data.User user = Data.User.FromCache();

                this.SPPFontSelector1.Font = user.SiteInformation.Font;
                this.SPPThemeSelector1.Theme = user.SiteInformation.Theme;
            }
        }

        private void Button2_Click(object sender, EventArgs e)
        {
            string redirectBase = ConfigurationManager.AppSettings["RedirectURL"];

            // Builds RedirectURL plus the site's UrlFriendlyName plus /Pages/Home.aspx, adding a
            // slash only when the base lacks one.
            redirectBase = redirectBase + (redirectBase.EndsWith("/") ? "" : "/") + Data.User.FromCache().SiteInformation.UrlFriendlyName + "/Pages/Home.aspx";

            Response.Redirect(redirectBase);
        }

        private void Button1_Click(object sender, EventArgs e)
        {
            Data.User user = Data.User.FromCache();

            user.SiteInformation.Font = this.SPPFontSelector1.Font;
            user.SiteInformation.Theme = this.SPPThemeSelector1.Theme;

            user.SiteInformation.Save();
            // Refreshes the cache after Save so later FromCache calls see the new font and theme.
            PelmeTro.SPP.Data.User.ReloadCache();

           SharePoint.Integration.Engine engine = SharePoint.Integration.Engine.Create();

            engine.UpdateCurrentWebTheme (user.SiteInformation.Theme );

            // Reuses Button2's handler to redirect home; it ignores both arguments, so nulls are
            // passed.
            Button2_Click(null, null);
        }
    }
}
