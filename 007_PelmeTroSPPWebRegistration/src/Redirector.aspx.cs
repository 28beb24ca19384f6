/*
 * Emits a client script that sends the browser to the address in the LiveIDUrl app setting three
 * seconds after the page loads.
 */
using System;
using System.Configuration;
using System.Web.UI;
using System.Text;

namespace PelmeTro.SPP.WebRegistration
{
    public partial class Redirector : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Script", getScript());
        }
        private string getScript()
        {

            string liveIdUrl = ConfigurationManager.AppSettings["LiveIDUrl"];

            StringBuilder strScript = new StringBuilder();

            strScript.Append("\r<script type=\"text/javascript\">");
            strScript.Append("var intervalID = 0;");
            strScript.Append("function go()");
            strScript.Append("{");
            strScript.Append("window.location = \"" + liveIdUrl + "\";");
            strScript.Append("clearInterval(intervalID);");
            strScript.Append("}");
            // setInterval would call go every 3000 ms; go clears the interval on its first call,
            // so the navigation is started only once.
            strScript.Append("intervalID = window.setInterval(\"go()\",3000);");
            strScript.Append("</script>");

            return strScript.ToString();
        }
    }
}
