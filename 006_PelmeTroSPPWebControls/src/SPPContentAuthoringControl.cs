using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Publishing;
using Microsoft.SharePoint.Publishing.WebControls;
using PelmeTro.SPP.WebControls;

namespace PelmeTro.SPP.WebControls
{
    /// <summary>
    /// AuthoringPublishingWebControl implements common PublishingWebControl controls and methods
    /// </summary>
    public abstract class SPPContentAuthoringControl : BaseWebControl
    {
        #region Fields (Constant)

        private const string SAVE_BUTTON_IMAGE_URL      = "/_layouts/images/saveitem.gif";
        private const string SAVE_BUTTON_CSS_CLASS      = "ms-toolbar ms-selectorlink";
        private const string SAVE_BUTTON_TEXT           = "Save";
        private const string SAVE_BUTTON_TOOLTIP        = "Saves the content";
        private const string EDIT_BUTTON_IMAGE_URL      = "/_layouts/images/RTE2EDIT.GIF";
        private const string EDIT_BUTTON_CSS_CLASS      = "ms-toolbar ms-selectorlink";
        private const string EDIT_BUTTON_TOOLTIP_ENABLED = "Switches the control to edit mode";
        private const string EDIT_BUTTON_TOOLTIP_DISABLED = "Switches the control to edit mode (cannot be edited while page is in edit mode)";
        private const string CANCEL_BUTTON_IMAGE_URL    = "/_layouts/IMAGES/CMSRemoveImage.GIF";
        private const string CANCEL_BUTTON_CSS_CLASS    = "ms-toolbar ms-selectorlink";
        private const string CANCEL_BUTTON_TEXT         = "Cancel";
        private const string CANCEL_BUTTON_TOOLTIP      = "Cancel your changes changes";

        #endregion

        #region Fields (Virtual)

        /// <summary>
        /// Displays the authoring display
        /// </summary>
        protected Table _tblAuthoringDisplay;

        /// <summary>
        /// Displays the presentation display
        /// </summary>
        protected Table _tblPresentationDisplay;

        /// <summary>
        /// Save Button
        /// </summary>
        protected SPPButton _save;

        /// <summary>
        /// Edit Button
        /// </summary>
        protected SPPButton _edit;

        /// <summary>
        /// Cancel Button
        /// </summary>
        protected SPPButton _cancel;

        /// <summary>
        /// Presentation display table CSS class
        /// </summary>
        protected string _cssPresentationTable;

        /// <summary>
        /// Authoring display table CSS class
        /// </summary>
        protected string _cssAuthoringTable;        

        #endregion

        #region Methods (Abstract)

        /// <summary>
        /// Display modes the control can toggle between
        /// </summary>
        protected enum DisplayMode
        {            
            Presentation,
            Authoring,
        }

        /// <summary>
        /// Creates the child controls used for the presentation view of the control.
        /// </summary>
        protected abstract void CreatePresentationChildControls();

        /// <summary>
        /// Creates the child controls used for the authoring view of the control.
        /// </summary>
        protected abstract void CreateAuthoringChildControls();

        /// <summary>
        /// To be implemented to save
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        protected abstract void Control_Save(object sender, EventArgs e);

        /// <summary>
        /// To be implemented to edit
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        protected abstract void Control_Edit(object sender, EventArgs e);       

        /// <summary>
        /// To be implemented to cancel
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        protected abstract void Control_Cancel(object sender, EventArgs e);

        /// <summary>
        /// To be implemented to populate the presentation controls
        /// </summary>
        protected abstract void PopulatePresentationControls();

        /// <summary>
        /// To be implemented to populate the authoring controls
        /// </summary>
        protected abstract void PopulateAuthoringControls();

        #endregion

        #region Fields (Editable, exposed)

        /// <summary>
        /// Sets the text for the edit button
        /// </summary>
        public string EditButtonText
        {
            get { return _edit.Text; }
            set { _edit.Text = value; }
        }

        /// <summary>
        /// Sets the presentation table CSS class
        /// </summary>
        public string PresentationTableCssClass { set { _cssPresentationTable = value; _tblPresentationDisplay.CssClass = value; } }

        /// <summary>
        /// Sets the authoring table CSS class
        /// </summary>
        public string AuthoringTableCssClass { set { _cssAuthoringTable = value; _tblAuthoringDisplay.CssClass = value; } }

        #endregion

        #region Methods (Constructor)

        /// <summary>
        /// SPPContentAuthoringControl constructor
        /// </summary>
        public SPPContentAuthoringControl() : base()
        {
            _save = new SPPButton();
            _edit = new SPPButton();
            _cancel = new SPPButton();
            _tblPresentationDisplay = new Table();
            _tblAuthoringDisplay = new Table();

            _save.ImageURL = SAVE_BUTTON_IMAGE_URL;
            _save.CssClass = SAVE_BUTTON_CSS_CLASS;
            _save.Text = SAVE_BUTTON_TEXT;
            _save.ToolTip = SAVE_BUTTON_TOOLTIP;
            _edit.ImageURL = EDIT_BUTTON_IMAGE_URL;
            _edit.CssClass = EDIT_BUTTON_CSS_CLASS;
            _edit.Enabled = (this.PageMode == SPControlMode.Display);
            if (_edit.Enabled == true) _edit.ToolTip = EDIT_BUTTON_TOOLTIP_ENABLED;
            else _edit.ToolTip = EDIT_BUTTON_TOOLTIP_DISABLED;
            _cancel.ImageURL = CANCEL_BUTTON_IMAGE_URL;
            _cancel.CssClass = CANCEL_BUTTON_CSS_CLASS;
            _cancel.Text = CANCEL_BUTTON_TEXT;
            _cancel.ToolTip = CANCEL_BUTTON_TOOLTIP;
            _tblAuthoringDisplay.Visible = false;
            _tblAuthoringDisplay.Height = new Unit(100, UnitType.Percentage);
            _tblPresentationDisplay.Visible = false;
            _tblPresentationDisplay.Height = new Unit(100, UnitType.Percentage);
            _tblAuthoringDisplay.CssClass = _cssAuthoringTable;
            _tblPresentationDisplay.CssClass = _cssPresentationTable;
        }

        #endregion

        #region Methods (Overrides)

        /// <summary>
        /// Create child controls
        /// </summary>
        protected override void CreateChildControls()
        {
            CreatePresentationChildControls();
            CreateAuthoringChildControls();
            base.CreateChildControls();
        }

        /// <summary>
        /// Overriden init method
        /// </summary>
        protected override void OnInit(EventArgs e) 
        {
            this.Load += new EventHandler(this.Control_Load);
            _save.Click += new EventHandler(this.Control_Save);
            _edit.Click += new EventHandler(this.Control_Edit);
            _cancel.Click += new EventHandler(this.Control_Cancel);
            base.OnInit(e);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Virtual method for toggling between 2 rendering modes. Currently there are only 2 rendering modes in use
        /// (Presentation, and Authoring), but this function can be overloaded in the future to accept more.
        /// </summary>
        /// <param name="mode"></param>
        protected virtual void ToggleDisplayMode(DisplayMode mode)
        {
            if (mode == DisplayMode.Authoring)
            {
                PopulateAuthoringControls();
            }
            else
            {
                PopulatePresentationControls();
            }

            _tblAuthoringDisplay.Visible = (mode == DisplayMode.Authoring);
            _tblPresentationDisplay.Visible = (mode == DisplayMode.Presentation);
        }

        /// <summary>
        /// Page load event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        protected virtual void Control_Load(Object sender, EventArgs e)
        {
            try
            {
                this.EnsureChildControls();
                if (!(Page.IsPostBack))
                {
                    ToggleDisplayMode(DisplayMode.Presentation);
                }
                else if (this.PageMode == SPControlMode.Edit)
                {
                    // Page in edit mode, cancel content authoring control display
                    Control_Cancel(this, e);
                }
            }
            catch (Exception ex)
            {
                DisplayError("An error occured while loading the footer control.", ex);
            }
        }

        #endregion
    }
}
