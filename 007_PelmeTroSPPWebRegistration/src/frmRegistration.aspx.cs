/*
 * First registration step, also used to edit an existing profile. A first load fills the question
 * list and, when editing, loads the user. The user comes from the cache by ID when returning from
 * the site step, or from User.FromCache in Edit mode. Submitting copies the form onto a new,
 * cached or current user and caches it under "user:" plus its UserID. Edit mode then saves and
 * goes to the user's home page. Otherwise the ID is put in the session and the next step,
 * SiteInformation.aspx, opens.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PelmeTro.SPP.Common;
using PelmeTro.SPP.Data;
using PelmeTro.SPP.Data.Cache;
using PelmeTro.SPP.SharePoint.Integration;


namespace PelmeTro.SPP.WebRegistration
{
    public partial class frmRegistration : System.Web.UI.Page
    {
        #region Page Events
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // An ID is accepted only when it equals the session value; no ID means a fresh
                // registration.
                if (Request["ID"] != null && Request["ID"] != (string)Session["SPP:RegID"])
                {
                    Response.Redirect("Registration.aspx");
                }
                if (!Page.IsPostBack)
                {

                    ddPWDQuestion.DataSource = PWDQuestions.getAll();
                    ddPWDQuestion.DataBind();

                    CheckBox1.Attributes.Add("onclick", "doLiveID(this);");
                    User u = null;

                    if (Request["Mode"] != null)
                    {
                        if(Request["Mode"] == "Edit")
                        {
                            u = PelmeTro.SPP.Data.User.FromCache();
                            Button1.Text = "Ok";
                            Button1.CssClass = "ms-ButtonHeightWidth";
                            // While editing, the email and Live ID choices are shown but cannot be
                            // changed.
                            CheckBox1.Enabled = false;
                            txtEmail.Enabled = false;
                        }
                    }

                    // Runs after the Edit branch, so a cached user found by ID takes precedence.
                    if (Request["ID"] != null)
                    {
                        u = PelmeTro.SPP.Data.Cache.Engine.Get<User>("user:" + Request["ID"]);
    
                        FormsAuthentication.Initialize();
                        FormsAuthentication.Authenticate(u.EmailAddress, u.Password);
                    }

                    if (u != null)
                    {
                        txtEmail.Text = u.EmailAddress;
                        ddPWDQuestion.SelectedValue = u.PWDQuestion;
                        txtPWDAnswer.Text = u.PWDAnswer;
                        txtFirstName.Text = u.Profile.FirstName;
                        txtSurname.Text = u.Profile.Surname;
                        txtCoName.Text = u.Profile.CompanyName;
                        txtPostal.Text = u.Profile.PostalAddress;
                        CheckBox1.Checked = u.IsLiveID;
                    }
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
        
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Button1.Click+=new EventHandler(Button1_Click);
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            try
            {
                lblError.Visible = false;

                // Starts with a new user, replaced by the cached user when an ID is present or the
                // current user in Edit mode.
                User u = PelmeTro.SPP.Data.User.Create();

                if (Request["ID"] != null)
                {
                    u = PelmeTro.SPP.Data.Cache.Engine.Get<User>("user:" + Request["ID"]);
                }
                else if (Request["Mode"] != null && Request["Mode"] == "Edit")
                {
                    u = PelmeTro.SPP.Data.User.FromCache();
                }
                // Outside Edit mode an email already registered is rejected.
                if (Request["Mode"] != "Edit" && PelmeTro.SPP.Data.User.Exists(txtEmail.Text))
                {
                    throw new DisplayException("Email Address already in use.");
                }


                // The email is also the login name; AutoLogin signs in with u.Name.
                u.Name = txtEmail.Text;
                u.EmailAddress = txtEmail.Text;
                u.PWDQuestion = ddPWDQuestion.SelectedValue;
                u.PWDAnswer = txtPWDAnswer.Text;
                u.IsLiveID = CheckBox1.Checked;
                u.Profile.FirstName = txtFirstName.Text;
                u.Profile.Surname = txtSurname.Text;
                u.Profile.CompanyName = txtCoName.Text;
                u.Profile.PostalAddress = txtPostal.Text;

                // Cached before branching, so both the Edit and next-step paths see the updated
                // values.
                PelmeTro.SPP.Data.Cache.Engine.Add("user:" + u.UserID,u);

                if (Request["Mode"] != null && Request["Mode"] == "Edit")
                {
                    u.Save();
                    Response.Redirect("/" + u.SiteInformation.UrlFriendlyName + "/Pages/Home.aspx");
                }
                else
                {
                    // The session value gates the site information and summary pages.
                    Session["SPP:RegID"] = u.UserID;
                    Response.Redirect("SiteInformation.aspx?ID=" + u.UserID);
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
        #endregion
    }

    }
