namespace PelmeTro.SPP.CustomPages.PWDman
{
    public partial class Login
    {
        protected global::System.Web.UI.WebControls.Login Login1;

        protected global::System.Web.UI.WebControls.HyperLink HyperLink3;

        protected global::System.Web.UI.WebControls.HyperLink HyperLink1;

        protected global::System.Web.UI.WebControls.HyperLink HyperLink2;
    }
}
