namespace PelmeTro.SPP.WebRegistration
{
    public partial class frmThanks
    {
        protected global::System.Web.UI.WebControls.HyperLink lnkActivate;
    }
}
