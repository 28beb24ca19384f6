/*
 * Last registration page: points its link at the activation URL built by Utils.SiteActivationUrl
 * from the ID request value.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PelmeTro.SPP.Data;
using PelmeTro.SPP.Common;

using Microsoft.SharePoint;

namespace PelmeTro.SPP.WebRegistration
{
    public partial class frmThanks : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The ID is passed on exactly as received, or null when absent.
            string ID = Request["ID"];
            string  sActivateUrl = string.Empty;


            try
            {
                sActivateUrl = Utils.SiteActivationUrl(ID);

                lnkActivate.NavigateUrl = sActivateUrl;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
