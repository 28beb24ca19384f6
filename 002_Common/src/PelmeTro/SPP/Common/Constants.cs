/*
 * Holds the fixed strings the SPP code shares: the error CSS class, page file names and their
 * content type names, the pages folder, URLs for system and custom pages, and the site author
 * property name.
 */
namespace PelmeTro.SPP.Common
{
   public sealed class Constants
    {
        public const string ERROR_CSS_CLASS = "spp-Error";
        public const string SPP_PAGE_HOMEPAGE = "Home.aspx";
        public const string SPP_PAGE_ABOUTUS = "AboutUs.aspx";
        public const string SPP_PAGE_OURPRODUCTS = "OurProducts.aspx";

        public const string SPP_CONTENTTYPE_HOMEPAGE = "SPP Home Page";
        public const string SPP_CONTENTTYPE_ABOUTUS = "SPP About Us Page";
        public const string SPP_CONTENTTYPE_OURPRODUCTS = "SPP Our Products Page";

        public const string SPP_PAGES_FOLDER = "Pages";

        /// <summary>
        /// Begins with a slash because Utils.getSystemPageUrl appends it directly to the publishing
        /// web URL.
        /// </summary>
        public const string NEW_PAGE_URL = "/_layouts/CreatePage.aspx";
        public const string SETTINGS_PAGE_URL = "/_layouts/PageSettings.aspx";

        public const string PWD_CHANGE_PAGE_URL = "./custom/ChangePWD.aspx";
        public const string FONT_THEME_PAGE_URL = "./custom/ThemeFont.aspx";
        public const string NAVIGATION_PAGE_URL = "../_layouts/AreaNavigationSettings.aspx"; 
        public const string PROFILE_PAGE_URL = "/Reg/Registration.aspx?Mode=Edit";

        public const string SITE_AUTHOR_PROPERTY = "SiteAuthor";    
    }
}
