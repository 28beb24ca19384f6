/*
 * Code-behind for the password recovery page; its Page_Load adds no logic to the PasswordRecovery
 * control.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelmeTro.SPP.CustomPages.PWDman
{
    public partial class Forgot : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            

        }
    }
}
