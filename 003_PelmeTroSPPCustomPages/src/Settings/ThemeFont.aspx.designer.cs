namespace PelmeTro.SPP.CustomPages.Settings
{
    public partial class ThemeFont
    {
        protected global::PelmeTro.SPP.WebControls.SPPFontSelector SPPFontSelector1;

        protected global::PelmeTro.SPP.WebControls.SPPThemeSelector SPPThemeSelector1;

        protected global::System.Web.UI.WebControls.Image Image1;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.Button Button1;

        protected global::System.Web.UI.WebControls.Button Button2;

        protected global::System.Web.UI.WebControls.Label lblError;
    }
}
