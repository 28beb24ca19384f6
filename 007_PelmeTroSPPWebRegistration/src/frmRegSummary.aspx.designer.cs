namespace PelmeTro.SPP.WebRegistration
{
    public partial class frmRegSummary
    {
        protected global::System.Web.UI.WebControls.Panel Panel1;
        protected global::System.Web.UI.WebControls.Label lblFirstName;
        protected global::System.Web.UI.WebControls.Label lblSurname;
        protected global::System.Web.UI.WebControls.Label lblEmail;
        protected global::System.Web.UI.WebControls.Label lblCoName;
        protected global::System.Web.UI.WebControls.Label lblPostal;
        protected global::System.Web.UI.WebControls.Label lblQuestion;
        protected global::System.Web.UI.WebControls.Label lblAnswer;
        protected global::System.Web.UI.WebControls.Label lblSite;
        protected global::System.Web.UI.WebControls.Label lblFont;
        protected global::System.Web.UI.WebControls.Label lblTheme;
        protected global::System.Web.UI.WebControls.Label lblID;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.Button Button2;
        protected global::System.Web.UI.WebControls.Label lblError;
    }
}
