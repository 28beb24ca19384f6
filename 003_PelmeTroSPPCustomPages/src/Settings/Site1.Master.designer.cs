namespace PelmeTro.SPP.CustomPages.Settings
{
    public partial class Site1
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder PlaceHolderMain;
    }
}
