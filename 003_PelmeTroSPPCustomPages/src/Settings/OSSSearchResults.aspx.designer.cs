namespace PelmeTro.SPP.CustomPages.Settings
{
    public partial class OSSSearchResults
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
