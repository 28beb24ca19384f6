namespace PelmeTro.SPP.CustomPages.PWDman
{
    public partial class Forgot
    {
        protected global::System.Web.UI.WebControls.PasswordRecovery PasswordRecovery1;
    }
}
