/*
 * Completes account activation for the user named by the ID request value. On a first GET with a
 * Live ID user, a matching token and no Mode, it rotates the token and shows Panel2. It then
 * registers a script that calls caller with the ID, token, Label2's client ID and an AutoLogin
 * URL. With a Token and any other case, the page answers in plain text: "create" builds the site,
 * "assign" grants the user access and records the author, and each ends in "success" or "Error -
 * ...". btnAccept serves users who confirm their password on the form, then registers the same
 * script.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Threading;
using PelmeTro.SPP.Common;
using PelmeTro.SPP.Data;
using PelmeTro.SPP.SharePoint.Integration;

namespace PelmeTro.SPP.WebRegistration
{
    public partial class frmActivate : System.Web.UI.Page
    {
        protected override void OnInit(EventArgs e)
        {
            // Wired in OnInit so the handler is attached before postback events are raised.
            btnAccept.Click += new EventHandler(btnAccept_Click);
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request["ID"] == null)
            {
                Response.Redirect("Registration.aspx");
            }
            if(!Page.IsPostBack)
            {
                Engine.Reset();

                User u = PelmeTro.SPP.Data.User.byID(Request["ID"]);
                Engine eng = Engine.Create();

                // Because the token is replaced right after this match, the same token does not
                // reach this branch twice.
                if (u.IsLiveID && Request["Mode"] == null && Request["Token"] != null && u.ActivateToken == Request["Token"])
                {
                    u.ActivateToken = Guid.NewGuid().ToString();
                    u.Save();

                    Panel1.Visible = false;
                    Panel2.Visible = true;

                    // AutoLogin checks this exact new token against the stored one.
                    string autoLoginUrl = string.Format("AutoLogin.aspx?ID={0}&Token={1}",u.UserID,u.ActivateToken);

                    this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "ProvisionCode", "<script type=\"text/javascript\"> window.onload = function(){caller('"
                        + u.UserID + "','" + u.ActivateToken + "',0,'" + Label2.ClientID + "','" + autoLoginUrl + "');}</script>");

                    return;
                }

                Label1.Text = u.Name;

                if (Request["Token"] != null)
                {

                    // A token that does not match ends the request at Registration.aspx.
                    if (u.ActivateToken != Request["Token"])
                    {
                        Response.Redirect("Registration.aspx");
                    }

                    try
                    {
                        // A missing Mode or one not listed, including "done", changes nothing and
                        // still answers "success".
                        switch (Request["Mode"])
                        {
                            case "done":
                                //Do Nothing
                                break;

                            case "create":
                                // Refuses to create a site whose URL-friendly name already exists;
                                // the master page, web template and CSS come from app settings.
                                if(eng.webExists(u.SiteInformation.UrlFriendlyName))
                                {
                                    throw new Exception("Site already exists.");
                                }
                                eng.createSite(u.SiteInformation.UrlFriendlyName, u.SiteInformation.Theme, ConfigurationManager.AppSettings["MasterPage"], 
                                    true, ConfigurationManager.AppSettings["WebTemplate"], ConfigurationManager.AppSettings["AlterCss"]);
                                eng.initialiseWebProperties(u.SiteInformation.UrlFriendlyName);
                                break;

                            case "assign":
                                eng.assignUser(u.Name, u.SiteInformation.UrlFriendlyName, ConfigurationManager.AppSettings["AuthoringServer"]);
                                eng.assignToWebPropertyBag(Constants.SITE_AUTHOR_PROPERTY, u.EmailAddress, u.SiteInformation.UrlFriendlyName);
                                break;
                        }

                        // Response.End raises ThreadAbortException; the first catch takes it so
                        // the general catch does not turn it into an error reply.
                        Response.Clear();
                        Response.Write("success");
                        Response.End();
                        
                    }
                    catch (ThreadAbortException tex)
                    {
                        //Do Nothing
                    }
                    catch (Exception ex)
                    {
                        Response.Clear();
                        Response.Write("Error - " + ex.Message);
                        // The stack trace goes into an HTML comment after the message.
                        Response.Write("<!--" + ex.StackTrace + "-->");
                        Response.End();    
                    }  
                }

            }
        }

        /// <summary>
        /// Acts only while the stored token is null; once a token exists the click changes nothing.
        /// The current password must equal the stored clear-text one. The new password saved is the
        /// encrypted txtConfirm value, and a new token is issued for AutoLogin.
        /// </summary>
        protected void btnAccept_Click(object sender, EventArgs e)
        {
            try
            {
                lblError.Visible = false;

                User u = PelmeTro.SPP.Data.User.byID(Request["ID"]);
                if (u.ActivateToken == null)
                {
                    if (u.PasswordClearTxt != txtPassword.Text)
                    {
                        throw new DisplayException("Password supplied is incorrect.");
                    }

                    u.Password = Utils.Encrypt(txtConfirm.Text);
                    u.ActivateToken = Guid.NewGuid().ToString();
                    u.Save();

                    Panel1.Visible = false;
                    Panel2.Visible = true;

                    string autoLoginUrl = string.Format("AutoLogin.aspx?ID={0}&Token={1}", u.UserID, u.ActivateToken);
                    this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "ProvisionCode", "<script type=\"text/javascript\"> window.onload = function(){caller('"
                        + u.UserID + "','" + u.ActivateToken + "',0,'" + Label2.ClientID + "','" + autoLoginUrl + "');}</script>");
                }
            }
            catch (DisplayException ex)
            {
                lblError.Visible = true;
                lblError.Text = "Error : " + ex.Message;
            }
            catch (Exception ex)
            {
                ExceptionManager.LogException(ex);
            }
        }
        
    }
}
