/*
 * Master page code-behind with an empty Page_Load; it supplies form1 and MainContent.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelmeTro.SPP.CustomPages.PWDman
{
    public partial class Site1 : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
