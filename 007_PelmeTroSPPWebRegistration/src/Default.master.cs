/*
 * Code-behind for a master page that holds one form and one content placeholder; its load handler
 * does nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace PelmeTro.SPP.WebRegistration
{
    public partial class Default : System.Web.UI.MasterPage 
    {
        #region Page Events

        protected void Page_Load(object sender, EventArgs e)
        {

        } 
        #endregion
    }
}
