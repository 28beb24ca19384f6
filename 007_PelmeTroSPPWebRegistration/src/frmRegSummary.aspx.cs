/*
 * Shows the registration details held in the cache under "user:" plus the ID so the user can
 * review them, then commits them. The page opens only when the ID matches the session value
 * "SPP:RegID" set by the registration page. Button1 goes back to the site information step.
 * Button2 saves the user, writes the "SPP:UserReg" cookie and caches the user again. Live ID users
 * then go to Redirector.aspx, and other users are emailed their login details and shown
 * Thanks.aspx.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using Microsoft.SharePoint;
using PelmeTro.SPP.Data;
using PelmeTro.SPP.Data.Cache;
using PelmeTro.SPP.Common;
using PelmeTro.SPP.SharePoint;

namespace PelmeTro.SPP.WebRegistration
{
    public partial class frmRegSummary : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Attached on every load, since postback click events are raised after Page_Load.
                Button1.Click += new EventHandler(Button1_Click);
                Button2.Click += new EventHandler(Button2_Click);

                // A missing ID, or one other than the session value, ends the request with a
                // redirect to the start.
                if (Request["ID"] == null || Request["ID"] != (string)Session["SPP:RegID"])
                {
                    Response.Redirect("Registration.aspx");
                }
                else
                {
                    User u = Engine.Get<User>("user:" + Request["ID"]);
                    // Typed-in values are HTML-encoded; the question text, theme and font are
                    // shown as stored.
                    lblFirstName.Text = HttpUtility.HtmlEncode(u.Profile.FirstName);
                    lblSurname.Text = HttpUtility.HtmlEncode(u.Profile.Surname);
                    lblEmail.Text = HttpUtility.HtmlEncode(u.EmailAddress);
                    lblCoName.Text = HttpUtility.HtmlEncode(u.Profile.CompanyName);
                    lblQuestion.Text = u.Question.Question;
                    lblAnswer.Text = HttpUtility.HtmlEncode(u.PWDAnswer);
                    lblSite.Text = HttpUtility.HtmlEncode(u.SiteInformation.Name);
                    lblTheme.Text = u.SiteInformation.Theme;
                    lblFont.Text = u.SiteInformation.FontDisplay;
                    // Encoding comes first so that the line breaks added for each carriage return
                    // stay as markup.
                    lblPostal.Text = HttpUtility.HtmlEncode(u.Profile.PostalAddress).Replace("\r", "</br>");
                    lblID.Text = u.IsLiveID?"Yes":"No";
                }
            }
            catch (DisplayException ex)
            {
                lblError.Text = "Error : " + ex.Message;
                lblError.Visible = true;
            }
            catch (Exception ex)
            {
                ExceptionManager.LogException(ex);
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            Response.Redirect("SiteInformation.aspx?ID=" + Request["ID"]);
        }

        protected void Button2_Click(object sender, EventArgs e)
        {
            try
            {
                lblError.Visible = false;
                User u = Engine.Get<User>("user:" + Request["ID"]);

                // Saves first, so the cookie and the cache entry below use the user's saved ID.
                u.Save();

                doCookie(u.IsLiveID, u.UserID);
               
                Engine.Add("user:" + u.UserID, u);
             
                if (u.IsLiveID)
                {
                    //Live ID, redirect user to a live ID login page
                    Response.Redirect("Redirector.aspx");
                }
                else
                {
                    //Not Live ID, Email user login details

                    PelmeTro.SPP.SharePoint.Integration.Engine eng = PelmeTro.SPP.SharePoint.Integration.Engine.Create();
                    // Non-Live users get their user name and password by email with a link to the
                    // activation page.
                    eng.SendMail(u.EmailAddress, "Activation", getEmail(u));
                    Response.Redirect(string.Format("Thanks.aspx?ID={0}",u.UserID));
                }
            }
            catch (DisplayException ex)
            {
                lblError.Text = "Error : " + ex.Message;
                lblError.Visible = true;
            }
            catch (Exception ex)
            {
                lblError.Text = "Error : " + ex.Message;
                lblError.Visible = true;
                ExceptionManager.LogException(ex);
            }
        }

        /// <summary>
        /// Builds an HTML email body. The name and user name are encoded, and the link is the same
        /// activation URL that the Thanks page shows.
        /// </summary>
        private string getEmail(User user)
        {
            StringBuilder strBldr = new StringBuilder();
            string strActivateUrl = Utils.SiteActivationUrl(user.UserID);

            strBldr.Append("<html>");
            strBldr.Append("<head>");
            strBldr.Append("</head>");
            strBldr.Append("<Body>");
            strBldr.Append("Dear " + HttpUtility.HtmlEncode(user.Profile.FirstName + " " + user.Profile.Surname) + "<br /><br />");
            strBldr.Append("You have successfully registered with the Self Provisioning Portal. Please use the details attached to <a href=\"" +
                strActivateUrl + "\">login.</a><br /><br />");
            
            strBldr.Append("Username : " + HttpUtility.HtmlEncode(user.Name) + "<br />");
            strBldr.Append("Password : " + user.PasswordClearTxt + "<br /><br />");
            strBldr.Append("</Body>");
            strBldr.Append("</html>");

            return strBldr.ToString();
        }

        /// <summary>
        /// For a Live ID user the cookie carries Activate and WindowsLive "1" and lasts ten years.
        /// The Live ID return handler reads it to finish activation. For other users both flags are
        /// "0" and the expiry is ten years past, so the browser discards the cookie.
        /// </summary>
        private void doCookie(Boolean isLive,string userID)
        {
            string activate = isLive ? "1" : "0";
            string windowsLive = isLive ? "1" : "0";
            int expiryYears = isLive ? 10 : -10;

            HttpCookie userRegCookie = new HttpCookie("SPP:UserReg");
            userRegCookie.Values.Add("userID", userID);
            userRegCookie.Values.Add("WindowsLive", windowsLive);
            userRegCookie.Values.Add("Activate", activate);
            userRegCookie.Expires = DateTime.Now.AddYears(expiryYears);
            Response.Cookies.Add(userRegCookie);
        }
    }
}
