/*
 * Renders the authoring toolbar for publishing pages on a master page, shown to users who may
 * customize pages and not on the search results page. It loads HTML templates embedded in the
 * assembly and swaps their placeholder tokens for postback calls, client scripts and fixed URLs.
 * It then builds the result into controls. Clicks post back to this control, where
 * RaisePostBackEvent maps the argument to a mode and ProcessEditCommands saves, checks in and
 * publishes, deletes, redirects to system pages or opens a preview. The literal and placeholder
 * fields are created in OnInit, filled in CreateChildControls during OnLoad, and used by the error
 * display and the button visibility logic afterwards.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security;
using System.Web.Security;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Publishing;
using Microsoft.SharePoint.Portal.WebControls;

using PelmeTro.SPP.Common;
using PelmeTro.SPP.Data;


namespace PelmeTro.SPP.WebControls.MasterpageControls
{
    /// <summary>
    /// Summary description for EditPanel.
    /// </summary>
    public class EditPanel : BaseWebControl, INamingContainer, IPostBackEventHandler
    {
        //Search Pages
        private const string SEARCH_PAGE_NAME = "OSSSearchResults.aspx";

        //To be of incalculable Assistance! Set up Load Tokens!
        private const string EDIT_PAGE_HANDLER_TOKEN = "|~|EDIT_PAGE_HANDLER|~|";
        /// <summary>
        /// Each handler token marks where AddClientEventHandlers writes a button's script: the edit
        /// token gets EDIT_JSCRIPT, the delete token a confirm-wrapped postback, and the others a
        /// plain postback.
        /// </summary>
        private const string SAVE_PAGE_HANDLER_TOKEN = "|~|SAVE_PAGE_HANDLER|~|";
        private const string DELETE_PAGE_HANDLER_TOKEN = "|~|DELETE_PAGE_HANDLER|~|";
        private const string CREATE_PAGE_HANDLER_TOKEN = "|~|CREATE_PAGE_HANDLER|~|";
        private const string PAGE_SETTINGS_HANDLER_TOKEN = "|~|PAGE_SETTINGS_HANDLER|~|";
        private const string PAGE_PREVIEW_HANDLER_TOKEN = "|~|PAGE_PREVIEW_HANDLER|~|";
        private const string ERROR_MESSAGE_TOKEN = "|~|ERROR_MESSAGE|~|";
        // SPP Bespoke
        private const string CHANGE_PWD_URL_TOKEN = "|~|CHANGE_PWD_URL_TOKEN|~|";
        /// <summary>
        /// URL tokens are replaced with fixed page URLs from Constants, not with scripts.
        /// </summary>
        private const string THEME_URL_TOKEN = "|~|THEME_URL_TOKEN|~|";
        private const string NAV_URL_TOKEN = "|~|NAV_URL_TOKEN|~|";
        private const string PROFILE_URL_TOKEN = "|~|PROFILE_URL_TOKEN|~|";

        private const string EXECUTING_ASSEMBLY = "PelmeTro.SPP.WebControls";
        /// <summary>
        /// Resource names are prefixed with the assembly name, giving for example
        /// PelmeTro.SPP.WebControls.Resources.EditPanel.htm as the manifest resource name.
        /// </summary>
        private const string EMBEDDED_HTML_FILE = "Resources.EditPanel.htm";
        private const string EMBEDDED_EDIT_BUTTON_FILE = "Resources.EditPanel_EditButton.htm";
        private const string EMBEDDED_SAVE_BUTTON_FILE = "Resources.EditPanel_SaveButton.htm";
        private const string EMBEDDED_ERROR_MESSAGE_PANE = "Resources.EditPanel_ErrorPane.htm";

        /// <summary>
        /// These arguments travel in the postback references, and RaisePostBackEvent lowercases the
        /// incoming value before matching, so they must stay lowercase.
        /// </summary>
        private const string EDIT_EVENT_ARGUMENT = "edit";
        private const string SAVE_EVENT_ARGUMENT = "save";
        private const string DELETE_EVENT_ARGUMENT = "delete";
        private const string CREATE_EVENT_ARGUMENT = "new";
        private const string SETTING_EVENT_ARGUMENT = "settings";
        private const string PREVIEW_EVENT_ARGUMENT = "preview";

        /// <summary>
        /// Runs in the browser: it sets the form's design-mode fields when they exist and posts
        /// back to a different control with switchToAuthoring, so the edit button's click is
        /// handled there rather than in this control.
        /// </summary>
        private const string EDIT_JSCRIPT = "if (document.forms['aspnetForm']['MSOLayout_InDesignMode'] != null) document.forms['aspnetForm']['MSOLayout_InDesignMode'].value = 1;" +
                                            "if (document.forms['aspnetForm']['MSOAuthoringConsole_FormContext'] != null) document.forms['aspnetForm']['MSOAuthoringConsole_FormContext'].value = 1;" +
                                            "if (document.forms['aspnetForm']['MSOSPWebPartManager_DisplayModeName'] != null) document.forms['aspnetForm']['MSOSPWebPartManager_DisplayModeName'].value = 'Design';" +
                                            "__doPostBack('ctl00$ctl05$qaEditPage_CmsActionControl','switchToAuthoring');";
        /// <summary>
        /// Prefixed to the navigation script after publishing, resetting the form's display-mode
        /// fields to browse before leaving the page.
        /// </summary>
        private const string SAVE_JSCRIPT = "document.forms['aspnetForm']['MSOSPWebPartManager_DisplayModeName'].value = 'Browse'; document.forms['aspnetForm']['MSOLayout_InDesignMode'].value = 0;";
        private const string DELETE_JSCRIPT = "javascript:if (confirm('Are you sure you want to send this page to the site recycle bin?')) __doPostBack('ctl00$ctl05$SPPDeletePage_CmsActionControl','deletePage')";

        private enum EditModes
        {
            /// <summary>
            /// Values are combined with bitwise OR; Save | Close is 0x02 | 0x04 = 0x06, which
            /// matches none of the named values, so the save path reaches no case in the switch in
            /// ProcessEditCommands.
            /// </summary>
            Save = 0x02,
            Close = 0x04,
            Delete = 0x08,
            Create = 0x0A,
            EditSettings = 0x0C,
            Preview = 0x0E,
            ChangePwd = 0x10,
            ChangeTheme = 0x12,
            ChangeNav = 0x14,
            ChangeProfile = 0x16
        }
        private enum Modes
        {
            Edit = 0x0,
            None = 0x1,
            Publish = 0x2
        }

        /// <summary>
        /// Replaced in CreateChildControls by the placeholder that the error-pane injection
        /// returns; when the panel is not built, the instance created in OnInit remains.
        /// </summary>
        private PlaceHolder _errorContainer;
        private LiteralControl _litEditButton;
        private LiteralControl _litSaveButton;
        private LiteralControl _litErrorPane;
        private LiteralControl _litErrorMessage;

        /// <summary>
        /// Shows the error pane only for a non-empty message; the value must not be null, since its
        /// Length is read.
        /// </summary>
        private string ErrorMessage
        {
            set
            {
                _errorContainer.Visible = (value.Length > 0);
                _litErrorMessage.Text = value;
            }
        }

        private ClientScriptManager GetClientScriptManager
        {
            get { return Page.ClientScript; }
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            // Unknown arguments fall through without action, and the edit argument is accepted but
            // does nothing on the server.
            switch (eventArgument.ToLower())
            {
                case EDIT_EVENT_ARGUMENT:
                    break;
                case SAVE_EVENT_ARGUMENT:
                    ProcessEditCommands(EditModes.Save | EditModes.Close);
                    break;
                case DELETE_EVENT_ARGUMENT:
                    ProcessEditCommands(EditModes.Delete);
                    break;
                case CREATE_EVENT_ARGUMENT:
                    ProcessEditCommands(EditModes.Create);
                    break;
                case SETTING_EVENT_ARGUMENT:
                    ProcessEditCommands(EditModes.EditSettings);
                    break;
                case PREVIEW_EVENT_ARGUMENT:
                    ProcessEditCommands(EditModes.Preview);
                    break;
            }
        }

        private void ProcessEditCommands(EditModes mode)
        {
            string redirectUrl = string.Empty;
            // Both the publishing page and its file come from the current list item; the file is
            // looked up by name in the web's Pages folder.
            PublishingPage pubPage = PublishingPage.GetPublishingPage(SPContext.Current.ListItem);
            SPFile currPage = SPContext.Current.Web.Folders["Pages"].Files[pubPage.Name];

            // Save and check-in happen only when the file is checked out; otherwise a save request
            // skips both steps.
            if (currPage.CheckOutStatus != SPFile.SPCheckOutStatus.None)
            {
                if ((mode == EditModes.Save) || (mode == (EditModes.Save | EditModes.Close)))
                {
                    // AllowUnsafeUpdates lets Update write to the list during this postback
                    // request.
                    SPContext.Current.ListItem.Web.AllowUnsafeUpdates = true;
                    pubPage.Update();
                }
                if ((mode == EditModes.Close) || (mode == (EditModes.Save | EditModes.Close)))
                {
                    // Check-in comes before publishing, with the current time in both comments; a
                    // client script then resets the display mode and sends the browser back to the
                    // page's URL.
                    currPage.CheckIn("User Publish Action - " + DateTime.Now);
                    currPage.Publish("User Publish Action - " + DateTime.Now);
                    RegisterScript("savePage", SAVE_JSCRIPT +
                                                "window.location='" + pubPage.Uri.OriginalString + "';");
                }
            }



            switch (mode)
            {
                case EditModes.Delete:
                    try
                    {
                        // The publishing web's welcome page is refused by throwing an SPException,
                        // which the catch below turns into the visible error message.
                        if (currPage.UniqueId == pubPage.PublishingWeb.DefaultPage.UniqueId)
                        {
                            throw new SPException("The page that you are trying to delete is the current welcome page and cannot be deleted.");
                        }
                        currPage.Delete();
                        // The one-argument Redirect ends the response, so nothing after it runs
                        // when the delete succeeds.
                        this.Page.Response.Redirect(SPContext.Current.Web.Url);
                    }
                    catch (SPException ex)
                    {
                        // The exception text is HTML-encoded because the error literal writes it
                        // into the page as markup.
                        ErrorMessage = HttpUtility.HtmlEncode(ex.Message);
                    }
                    break;
                case EditModes.Create:
                    redirectUrl = Utils.getSystemPageUrl(Utils.SystemPages.CreatePage, pubPage);
                    // Passing false keeps the request running instead of ending it, so the rest of
                    // the page lifecycle still executes before the redirect is sent.
                    this.Page.Response.Redirect(redirectUrl, false);
                    break;
                case EditModes.EditSettings:
                    redirectUrl = Utils.getSystemPageUrl(Utils.SystemPages.PageSettings, pubPage);
                    this.Page.Response.Redirect(redirectUrl, false);
                    break;
                case EditModes.Preview:
                    // The PagePreview=true flag makes UserLoggedIn false in the new window, so
                    // this panel is not rendered in the preview.
                    string uriToLoad = pubPage.Uri.ToString() + "?PagePreview=true";
                    string script = "window.open('{0}')";
                    script = string.Format(script, uriToLoad);
                    RegisterScript("PagePreview", script);
                    break;
            }
        }

        /*
         * Registers a client script block once per page
         */
        private void RegisterScript(string name, string script)
        {
            // Keyed by this control's type and the name, so a second registration under the same
            // name in one request is ignored.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType(), name))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), name, "<script type=\"text/javascript\">" + script + "</script>");
            }
        }

        /// <summary>
        /// The fields are created before base initialization, so they are non-null whether or not
        /// CreateChildControls builds the panel.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            _errorContainer = new PlaceHolder();
            _litEditButton = new LiteralControl();
            _litSaveButton = new LiteralControl();
            _litErrorPane = new LiteralControl();
            _litErrorMessage = new LiteralControl();

            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                // Building children during Load means the panel and its error literal exist when
                // postback events are raised after Load; any failure here, such as a missing
                // embedded resource, is shown through DisplayError.
                EnsureChildControls();
                base.OnLoad(e);
            }
            catch (Exception ex)
            {
                DisplayError(ex.Message);
            }
        }

        protected override void CreateChildControls()
        {
            PlaceHolder panel;
            string panelMarkup = string.Empty;
            string editButtonMarkup = string.Empty;
            string saveButtonMarkup = string.Empty;
            string errorPaneMarkup = string.Empty;

            // The file name comparison ignores case, so the panel stays hidden on the search
            // results page whatever the casing.
            if ((UserLoggedIn) && (string.Compare(SPContext.Current.File.Name, SEARCH_PAGE_NAME, true) != 0))
            {
                //Pick Up an Embedded Instance of the Web Part
                //--------------------------------------------

                panelMarkup = GetEmbeddedMarkup(string.Format("{0}.{1}", EXECUTING_ASSEMBLY, EMBEDDED_HTML_FILE));


                // Setup JSCRIPT EVENT ARGS
                panelMarkup = AddClientEventHandlers(panelMarkup, DELETE_PAGE_HANDLER_TOKEN, DELETE_EVENT_ARGUMENT);
                panelMarkup = AddClientEventHandlers(panelMarkup, CREATE_PAGE_HANDLER_TOKEN, CREATE_EVENT_ARGUMENT);
                panelMarkup = AddClientEventHandlers(panelMarkup, PAGE_SETTINGS_HANDLER_TOKEN, SETTING_EVENT_ARGUMENT);
                panelMarkup = AddClientEventHandlers(panelMarkup, PAGE_PREVIEW_HANDLER_TOKEN, PREVIEW_EVENT_ARGUMENT);

                // Setup Bespoke Links
                panelMarkup = panelMarkup.Replace(CHANGE_PWD_URL_TOKEN, Constants.PWD_CHANGE_PAGE_URL);
                panelMarkup = panelMarkup.Replace(THEME_URL_TOKEN, Constants.FONT_THEME_PAGE_URL);
                panelMarkup = panelMarkup.Replace(NAV_URL_TOKEN, Constants.NAVIGATION_PAGE_URL);
                panelMarkup = panelMarkup.Replace(PROFILE_URL_TOKEN, Constants.PROFILE_PAGE_URL);
                //--------------------------------------------


                // Setup Admin and Author Modes
                //--------------------------------------------
                editButtonMarkup = AddClientEventHandlers(GetEmbeddedMarkup(string.Format("{0}.{1}", EXECUTING_ASSEMBLY, EMBEDDED_EDIT_BUTTON_FILE)), EDIT_PAGE_HANDLER_TOKEN, EDIT_EVENT_ARGUMENT);

                // Save posts back to this control with the argument save, which RaisePostBackEvent
                // maps to Save | Close.
                saveButtonMarkup = AddClientEventHandlers(GetEmbeddedMarkup(string.Format("{0}.{1}", EXECUTING_ASSEMBLY, EMBEDDED_SAVE_BUTTON_FILE)), SAVE_PAGE_HANDLER_TOKEN, SAVE_EVENT_ARGUMENT);

                errorPaneMarkup = GetEmbeddedMarkup(string.Format("{0}.{1}", EXECUTING_ASSEMBLY, EMBEDDED_ERROR_MESSAGE_PANE));


                _litEditButton.Text = editButtonMarkup;
                _litEditButton.ID = "litEditButton";

                _litSaveButton.Text = saveButtonMarkup;
                _litSaveButton.ID = "litSaveButton";

                _litErrorMessage.ID = "litErrorMessage";

                // The error pane is built first because the placeholder it produces is itself one
                // of the controls handed to the panel injection below.
                using (ControlInjector inj = new ControlInjector())
                {
                    inj.AddControl(_litErrorMessage);
                    _errorContainer = inj.Inject(errorPaneMarkup) as PlaceHolder;
                }

                // If the injected result is not a PlaceHolder, the as cast yields null and this
                // assignment throws.
                _errorContainer.ID = "errorContainer";

                // Inject them into the placeholder. Tokens replacements are optional
                using (ControlInjector inj = new ControlInjector())
                {
                    inj.AddControl(_litEditButton);
                    inj.AddControl(_litSaveButton);
                    inj.AddControl(_errorContainer);

                    panel = inj.Inject(panelMarkup) as PlaceHolder;
                }

                // Runs after the literals have their text, and reads PageMode, so both buttons
                // stay hidden when the form mode cannot be read.
                ToggleButtonVisibility();
                //--------------------------------------------


                // Add the controls to the panel's Controls collection
                Controls.Add(panel);

                //Set Error Panel to empty!
                _errorContainer.Visible = false;
            }
            base.CreateChildControls();
        }

        /*
         * Toggles button visibility depending on page authoring mode
         * - Can Edit Page
         * - Cannot Edit Page
         * A utility method for managing the button visibility
         */
        private void ToggleButtonVisibility()
        {
            // Edit shows only in display mode and Save only in edit mode; any other mode hides
            // both.
            _litEditButton.Visible = (this.PageMode == SPControlMode.Display);
            _litSaveButton.Visible = (this.PageMode == SPControlMode.Edit);
        }

        /*
         * Registers an event handler for the edit and save buttons
         * Tokens are being replaced here accordingly to their respective buttons
         */
        private string AddClientEventHandlers(string sourceMarkup, string handlerToken, string eventArgs)
        {
            // Tokens are compared by value, and a token absent from the markup leaves the markup
            // unchanged.
            if (handlerToken == EDIT_PAGE_HANDLER_TOKEN)
            {
                sourceMarkup = sourceMarkup.Replace(handlerToken, EDIT_JSCRIPT);
            }
            else if (handlerToken == DELETE_PAGE_HANDLER_TOKEN)
            {
                string jscript = "if(confirm('Are you sure you want to send this page to the site recycle bin?')){0}";
                // GetPostBackEventReference yields a __doPostBack call targeting this control with
                // the given argument, which then arrives in RaisePostBackEvent.
                jscript = string.Format(jscript, GetClientScriptManager.GetPostBackEventReference(this, eventArgs));
                sourceMarkup = sourceMarkup.Replace(handlerToken, jscript);
            }
            else
            {
                sourceMarkup = sourceMarkup.Replace(handlerToken, GetClientScriptManager.GetPostBackEventReference(this, eventArgs));
            }
            return sourceMarkup;
        }


        /*
         * Utility function for extracting the panel markup from the 
         * web control's assembly
         */
        private string GetEmbeddedMarkup(string resourceName)
        {
            // A resource name that does not exist gives a null stream, and the StreamReader
            // constructor then throws ArgumentNullException.
            using (System.IO.StreamReader reader = new System.IO.StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
