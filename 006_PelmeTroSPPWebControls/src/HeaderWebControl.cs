/*
 * Edits and displays a site header (logo, title, slogan and keywords) stored as strings in the
 * current web's property bag, and switches between a read-only presentation table and an authoring
 * table of inputs. The base class builds both tables in CreateChildControls and wires the Save,
 * Edit and Cancel buttons in OnInit. On the first request it shows the presentation table;
 * ToggleDisplayMode fills the chosen table from the bag and hides the other. Edit loads the four
 * values into the image selector and text boxes, and Save checks the keywords length, writes all
 * four back and returns to presentation. Cancel only reloads presentation, and Render writes a
 * keywords meta tag ahead of the control whenever a keywords value is stored.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Publishing.WebControls;
using Microsoft.SharePoint.Publishing.Fields;
using PelmeTro.SPP.WebControls;

namespace PelmeTro.SPP.WebControls
{
    /// <summary>
    /// HeaderWebControl implements header controls and methods
    /// </summary>
    public class HeaderWebControl : SPPContentAuthoringControl
    {
        #region Fields (Constant)

        /// <summary>
        /// Text for the base class's edit button, assigned through EditButtonText in the
        /// constructor.
        /// </summary>
        private const string EDIT_BUTTON_TEXT = "Edit Header Content";
        /// <summary>
        /// Captions given to the title, slogan and keywords labels in the constructor.
        /// </summary>
        private const string SITE_TITLE_TEXT = "Title: ";
        private const string SITE_SLOGAN_TEXT = "Slogan: ";
        private const string SITE_KEYWORDS_TEXT = "Keywords: ";
        #region PROPERTY BAG KEYS
        /// <summary>
        /// Keys under which the four header values live in CurrentWeb.Properties; Control_Save
        /// writes them and GetContent and Render read them, so renaming a key leaves values already
        /// saved under the old name unread.
        /// </summary>
        private const string HEADER_IMAGE_KEY = "SPPHeaderImage";
        private const string HEADER_SLOGAN_KEY = "SPPHeaderSlogan";
        private const string HEADER_TITLE_KEY = "SPPHeaderTitle";
        private const string HEADER_KEYWORDS_KEY = "SPPHeaderKeywords";
        /// <summary>
        /// Template for the keywords meta tag; Render replaces every occurrence of the placeholder
        /// below with the attribute-encoded stored keywords.
        /// </summary>
        private const string META_TAG = "<meta name=\"keywords\" content=\"~metacontent~\" />";
        private const string META_TAG_CONTENT_REPLACEMENT = "~metacontent~";
        #endregion
        /// <summary>
        /// Shown beside the keywords box when the length pattern fails.
        /// </summary>
        private const string SITE_KEYWORDS_VALIDATION_ERROR     = "* Site keywords is too long";

        /// <summary>
        /// For more information on allowed Keyword Content, see:
        /// http://support.microsoft.com/default.aspx?scid=KB;EN-US;q324278&
        /// </summary>
        private const string SITE_KEYWORDS_VALIDATOR_REGEX  = "^[\\s\\S]{0,255}$";

        #endregion

        #region Fields (Declared)

        /// <summary>
        /// The selector and text boxes are read by Control_Save and filled by
        /// PopulateAuthoringControls, so they must be the same instances
        /// CreateAuthoringChildControls places in the authoring table.
        /// </summary>
        private RichImageSelector _risSiteLogo;
        private TextBox _edtSiteTitle;
        private TextBox _edtSiteSlogan;
        private TextBox _txtSiteKeywords;
        private Label _lblSiteTitle;
        private Label _lblSiteSlogan;
        private Label _lblSiteKeywords;
        /// <summary>
        /// Length check on the keywords box, whose outcome is read through Page.IsValid in
        /// Control_Save.
        /// </summary>
        private RegularExpressionValidator _revSiteKeywords;
        #endregion

        #region Fields (Editable, exposed)
        
        /// <summary>
        /// Presentation logo cell CSS class
        /// </summary>
        protected string _cssPresentationCell_Logo;

        /// <summary>
        /// Authoring logo cell CSS class
        /// </summary>
        protected string _cssAuthoringCell_Logo;

        /// <summary>
        /// Presentation title cell CSS class
        /// </summary>
        protected string _cssPresentationCell_Title;

        /// <summary>
        /// Authoring title cell CSS class
        /// </summary>
        protected string _cssAuthoringCell_Title;

        /// <summary>
        /// Presentation slogan CSS class
        /// </summary>
        protected string _cssPresentationCell_Slogan;

        /// <summary>
        /// Authoring slogan cell CSS class
        /// </summary>
        protected string _cssAuthoringCell_Slogan;

        /// <summary>
        /// Authoring keywords cell CSS class
        /// </summary>
        protected string _cssAuthoringCell_Keywords;

        /// <summary>
        /// Dictates the styling of the site title when in Authoring mode
        /// </summary>
        protected string _cssAuthoringControl_Title;

        /// <summary>
        /// Dictates the styling of the site slogan when in Authoring mode
        /// </summary>
        protected string _cssAuthoringControl_Slogan;

        /// <summary>
        /// Dictates the styling of the site keywords when in Authoring mode
        /// </summary>
        protected string _cssAuthoringControl_Keywords;

        /// <summary>
        /// Site logo cell of the presentation layer
        /// </summary>
        protected TableCell _tblImagePresentationCell;

        /// <summary>
        /// Site title cell of the presentation layer
        /// </summary>
        protected TableCell _tblTitlePresentationCell;

        /// <summary>
        /// Site slogan cell of the presentation layer
        /// </summary>
        protected TableCell _tblSloganPresentationCell;

        #endregion

        #region Fields (Editable, exposed)

        /// <summary>
        /// Sets the logo cell's CSS class
        /// </summary>
        public string LogoCellCssClass 
        { 
            // Write-only; one class styles both the presentation and the authoring logo, and it is
            // copied when child controls are built, so it must be set before then.
            set 
            { 
                _cssPresentationCell_Logo = value;
                _cssAuthoringCell_Logo = value;
            } 
        }

        /// <summary>
        /// Sets the title cell's CSS class
        /// </summary>
        public string TitleCellCssClass
        {
            // The same value goes to the presentation and authoring title cells, read when the
            // child tables are built.
            set
            {
                _cssPresentationCell_Title = value;
                _cssAuthoringCell_Title = value;
            }
        }

        /// <summary>
        /// Sets the slogan cell's CSS class
        /// </summary>
        public string SloganCellCssClass
        {
            // The same value goes to the presentation and authoring slogan cells, read when the
            // child tables are built.
            set
            {
                _cssPresentationCell_Slogan = value;
                _cssAuthoringCell_Slogan = value;
            }
        }
        
        /// <summary>
        /// Sets the keywords cell's CSS class
        /// </summary>
        public string KeywordsCellCssClass
        {
            // Keywords appear only in the authoring table, so there is no presentation
            // counterpart.
            set { _cssAuthoringCell_Keywords = value; }
        }

        /// <summary>
        /// Sets the title text box's CSS class
        /// </summary>
        public string AuthoringControlTitleCssClass
        {
            // Copied onto the title text box in OnInit, so a value set after Init never reaches
            // the box.
            set { _cssAuthoringControl_Title = value; }
        }

        /// <summary>
        /// Sets the slogan text box's CSS class
        /// </summary>
        public string AuthoringControlSloganCssClass
        {
            // Copied onto the slogan text box in OnInit.
            set { _cssAuthoringControl_Slogan = value; }
        }

        /// <summary>
        /// Sets the keywords text box's CSS class
        /// </summary>
        public string AuthoringControlKeywordsCssClass
        {
            // Copied onto the keywords text box in OnInit.
            set { _cssAuthoringControl_Keywords = value; }

        }

        #endregion

        #region Methods (Overrides)
        /// <summary>
        /// Writes the meta tag before the control's own output, then renders normally; the tag
        /// appears whenever the key exists, including after a save with an empty keywords box,
        /// which gives content="".
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (CurrentWeb.Properties.ContainsKey(HEADER_KEYWORDS_KEY))
            {
                // Attribute encoding stops stored text from closing the attribute: keywords news
                // "local" & events become content="news &quot;local&quot; &amp; events".
                string metaTag = HeaderWebControl.META_TAG.Replace(HeaderWebControl.META_TAG_CONTENT_REPLACEMENT, HttpUtility.HtmlAttributeEncode(CurrentWeb.Properties[HeaderWebControl.HEADER_KEYWORDS_KEY]));
                if (metaTag.Trim().Length > 0) writer.Write(metaTag);
            }
            // Renders the child tables; only the one left visible by ToggleDisplayMode produces
            // output.
            base.Render(writer);
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The base constructor runs first and creates _edit and both display tables, which is what
        /// lets EditButtonText be assigned below.
        /// </summary>
        public HeaderWebControl() : base()
        {
            _risSiteLogo = new RichImageSelector();
            _edtSiteTitle = new TextBox();
            _edtSiteSlogan = new TextBox();
            _txtSiteKeywords = new TextBox();
            _lblSiteTitle = new Label();
            _lblSiteSlogan = new Label();
            _lblSiteKeywords = new Label();
            _tblImagePresentationCell = new TableCell();
            _tblTitlePresentationCell = new TableCell();
            _tblSloganPresentationCell = new TableCell();
            _revSiteKeywords = new RegularExpressionValidator();

            EditButtonText = EDIT_BUTTON_TEXT;
            _risSiteLogo.EnableViewState = true;

            // Fixed selector size for the authoring view.
            _risSiteLogo.Width = new Unit("154px");
            _risSiteLogo.Height = new Unit("84px");
            _lblSiteTitle.Text = SITE_TITLE_TEXT;
            _lblSiteSlogan.Text = SITE_SLOGAN_TEXT;
            _lblSiteKeywords.Text = SITE_KEYWORDS_TEXT;
            // IDs are set before ControlToValidate, which names the keywords box by its ID string.
            _edtSiteTitle.ID = "txtSiteTitle";
            _edtSiteSlogan.ID = "txtSiteSlogan";
            _txtSiteKeywords.ID = "txtSiteKeywords";
            _revSiteKeywords.ID = "revSiteKeywords";
            // The pattern accepts 0 to 255 characters of any kind, newlines included, since [\s\S]
            // matches everything: 255 characters pass and 256 fail. An empty box also passes,
            // because RegularExpressionValidator does not check empty input.
            _revSiteKeywords.ValidationExpression = SITE_KEYWORDS_VALIDATOR_REGEX;
            _revSiteKeywords.ControlToValidate = _txtSiteKeywords.ID;
            _revSiteKeywords.ErrorMessage = SITE_KEYWORDS_VALIDATION_ERROR;
            _revSiteKeywords.SetFocusOnError = true;
            // With client script off the check happens only on the server, which is why
            // Control_Save consults Page.IsValid before writing anything.
            _revSiteKeywords.EnableClientScript = false;
            this.EnableViewState = true;
        }

        /// <summary>
        /// Applies the text box classes set through the AuthoringControl properties, which markup
        /// attributes assign before Init; base.OnInit then hooks the load handler and the three
        /// button clicks.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            _edtSiteTitle.CssClass = _cssAuthoringControl_Title;
            _edtSiteSlogan.CssClass = _cssAuthoringControl_Slogan;
            _txtSiteKeywords.CssClass = _cssAuthoringControl_Keywords;
            base.OnInit(e);
        }

        protected virtual void HeaderWebControl_Load(object sender, EventArgs e)
        {
            try
            {
                this.EnsureChildControls();
                if (!(Page.IsPostBack))
                {
                    _tblPresentationDisplay.Visible = true;
                    PopulatePresentationControls();
                }
                else if (this.PageMode == SPControlMode.Edit)
                {
                    // Page in edit mode, cancel content authoring control display
                    Control_Cancel(this, e);
                }
            }
            catch (Exception ex)
            {
                DisplayError("An error has occured while attempting to load the control.", ex);
            }
        }

        /// <summary>
        /// Called by the base CreateChildControls after the presentation table. It builds a
        /// Cancel/Save row, then a row with the logo selector beside a nested table holding the
        /// title, slogan and keywords boxes. A failure goes to DisplayError, and
        /// _tblAuthoringDisplay is then not added to Controls.
        /// </summary>
        protected override void CreateAuthoringChildControls()
        {
            TableRow tblHeaderRow1, tblHeaderRow2, tblHeaderRow3;
            TableCell tblLogoCell = CreateCell();
            TableCell tblTitleCell = CreateCell();
            TableCell tblSloganCell = CreateCell();
            TableCell tblKeywordsCell = CreateCell();

            // Create row 1
            TableCell tblCancelButtonCell = CreateCell(50, HorizontalAlign.Right, 1);
            TableCell tblSaveButtonCell = CreateCell(50, HorizontalAlign.Left, 2);

            // Create the image (logo) cell
            Table tblImage = new Table();

            // Create the tables, rows and cells holding the authoring controls
            Table tblChildTable = new Table(); // Holds the title and slogan
            TableRow tblImageRow = new TableRow(); // Holds the image
            TableRow tblTitleRow = new TableRow(); // Holds the title
            TableRow tblSloganRow = new TableRow(); // Holds the slogan
            TableRow tblKeywordsRow = new TableRow(); // Holds the keywords
            TableCell tblImageCell = new TableCell();
            TableCell tblChildTableCell = new TableCell();

            try
            {
      
                tblHeaderRow1 = CreateRow();
                tblHeaderRow2 = CreateRow();
                tblHeaderRow3 = CreateRow();

                // The class fields are read here, so setting the cell properties after child
                // controls are built does not restyle these cells.
                tblTitleCell.CssClass = _cssAuthoringCell_Title;
                tblSloganCell.CssClass = _cssAuthoringCell_Slogan;
                tblKeywordsCell.CssClass = _cssAuthoringCell_Keywords;

                // Create the logo image cell
                tblLogoCell.Controls.Add(this._risSiteLogo);

                tblTitleCell.Controls.Add(this._edtSiteTitle);

                tblSloganCell.Controls.Add(this._edtSiteSlogan);

                tblKeywordsCell.Controls.Add(this._txtSiteKeywords);
                // The validator shares the keywords cell, so its error text appears next to the
                // box it checks.
                tblKeywordsCell.Controls.Add(this._revSiteKeywords);

                // Create cancel button
                tblCancelButtonCell.Controls.Add(this._cancel);

                // Create save button
                tblSaveButtonCell.Controls.Add(this._save);

                // Load image into table
                tblImageRow.Cells.Add(tblLogoCell);
                tblImage.CellPadding = 0;
                tblImage.CellSpacing = 0;
                // The authoring logo class goes on the wrapping table, not on the cell holding the
                // selector.
                tblImage.CssClass = _cssAuthoringCell_Logo;
                tblImage.Rows.Add(tblImageRow);

                // Load title and slogan into table
                tblTitleRow.Cells.Add(tblTitleCell);
                tblSloganRow.Cells.Add(tblSloganCell);
                tblKeywordsRow.Cells.Add(tblKeywordsCell);
                tblChildTable.CellSpacing = 0;
                tblChildTable.CellPadding = 0;
                tblChildTable.Rows.Add(tblTitleRow);
                tblChildTable.Rows.Add(tblSloganRow);
                tblChildTable.Rows.Add(tblKeywordsRow);

                // Build row 2
                tblImageCell.Controls.Add(tblImage);
                // Keeps the inputs at the bottom of the row, level with the foot of the logo.
                tblChildTableCell.VerticalAlign = VerticalAlign.Bottom;
                tblChildTableCell.Controls.Add(tblChildTable);

                // Build row 1
                tblHeaderRow1.Cells.Add(tblCancelButtonCell);
                tblHeaderRow1.Cells.Add(tblSaveButtonCell);

                tblHeaderRow2.Cells.Add(tblImageCell);
                tblHeaderRow2.Cells.Add(tblChildTableCell);

                // Add the completed rows to the table
                _tblAuthoringDisplay.Rows.Add(tblHeaderRow1);
                _tblAuthoringDisplay.Rows.Add(tblHeaderRow2);
                // Zero padding and spacing keep the nested tables flush with the outer one.
                _tblAuthoringDisplay.CellPadding = 0;
                _tblAuthoringDisplay.CellSpacing = 0;

                // Add the table to control
                this.Controls.Add(_tblAuthoringDisplay);

            }
            catch (Exception ex)
            {
                DisplayError("An error occured while preparing the header for authoring mode", ex);
            }
        }

        /// <summary>
        /// Called first by the base CreateChildControls. It builds an edit-button row and a row
        /// with the logo beside a nested title and slogan table. The three content cells are
        /// fields, so PopulatePresentationControls can set their Text later without rebuilding the
        /// layout.
        /// </summary>
        protected override void CreatePresentationChildControls()
        {
            TableRow tblRow_Edit;
            TableRow tblRow_Middle;
            TableCell tblCell_Edit;

            // Create the presentation table's presentation child control
            Table tblPresentation = new Table();
            Table tblPresentationHeader = new Table();

            // Create the rows for the logo, title and slogan
            TableRow tblPresentation_Row_ContentImage = new TableRow(); // Logo
            TableRow tblPresentation_Row1 = new TableRow(); // Title
            TableRow tblPresentation_Row2 = new TableRow(); // Slogan
            
            // Create the cell
            TableCell tblCell_Logo = new TableCell();
            TableCell tblCell_Header = new TableCell();

            try
            {
                tblRow_Edit = CreateRow();
                tblRow_Middle = CreateRow();
                tblCell_Edit = CreateCell(100, HorizontalAlign.Center, 2);
                
                // Create the edit button
                tblCell_Edit.Controls.Add(this._edit);

                // Create title and slogan cells
                this._tblTitlePresentationCell.CssClass = _cssPresentationCell_Title;
                // Like the authoring cells, these take the class fields' values at build time.
                this._tblSloganPresentationCell.CssClass = _cssPresentationCell_Slogan;

                // Load the presentation data
                tblPresentation_Row_ContentImage.Cells.Add(_tblImagePresentationCell);
                tblPresentation_Row1.Cells.Add(_tblTitlePresentationCell);
                tblPresentation_Row2.Cells.Add(_tblSloganPresentationCell);

                // Load the header cells into the header table, and this into the headerand add the header row to the header rows
                tblPresentationHeader.CellPadding = 0;
                tblPresentationHeader.CellSpacing = 0;
                // The presentation logo class goes on the table wrapping the logo cell.
                tblPresentationHeader.CssClass = _cssPresentationCell_Logo;
                tblPresentationHeader.Rows.Add(tblPresentation_Row_ContentImage);

                tblPresentation.CellSpacing = 0;
                tblPresentation.CellPadding = 0;
                tblPresentation.Rows.Add(tblPresentation_Row1);
                tblPresentation.Rows.Add(tblPresentation_Row2);

                // Add cells to row
                tblCell_Logo.Controls.Add(tblPresentationHeader);
                // Bottom alignment places title and slogan level with the foot of the logo.
                tblCell_Header.VerticalAlign = VerticalAlign.Bottom;
                tblCell_Header.Controls.Add(tblPresentation);

                // Add the headers to the rows
                tblRow_Edit.Cells.Add(tblCell_Edit);
                tblRow_Middle.Cells.Add(tblCell_Logo);
                tblRow_Middle.Cells.Add(tblCell_Header);

                // Add the rows to the tables
                if (this.UserLoggedIn) this._tblPresentationDisplay.Rows.Add(tblRow_Edit);
                // The edit row above is added only when UserLoggedIn is true, so other visitors
                // see just the logo, title and slogan.
                this._tblPresentationDisplay.Rows.Add(tblRow_Middle);

                // Set the table to have padding of 0%
                this._tblPresentationDisplay.CellPadding = 0;
                this._tblPresentationDisplay.CellSpacing = 0;

                // Add the tables into the page
                Controls.Add(this._tblPresentationDisplay);
            }
            catch (Exception ex)
            {
                DisplayError("An error occured while preparing the header for presentation mode", ex);
            }
        }

        /// <summary>
        /// Runs on the Save click. If the keywords check failed, nothing is written and the
        /// authoring table stays visible with the error. Otherwise each value is added or
        /// overwritten under its key, the bag is persisted, and the control switches to
        /// presentation. Any exception goes to DisplayError and leaves the current table showing.
        /// </summary>
        protected override void Control_Save(object sender, EventArgs e)
        {
            ImageFieldValue siteLogoFieldValue;
            string sTitle = string.Empty;
            string sSlogan = string.Empty;
            string sKeywords = string.Empty;

            try
            {
                if (Page.IsValid)
                {
                    // The selector value is stored as its string form;
                    // PopulatePresentationControls writes that string out as the logo, and
                    // PopulateAuthoringControls parses it back into an ImageFieldValue.
                    siteLogoFieldValue = new ImageFieldValue(this._risSiteLogo.Value.ToString());
                    sTitle = _edtSiteTitle.Text;
                    sSlogan = _edtSiteSlogan.Text;
                    sKeywords = _txtSiteKeywords.Text;

                    // Save to property bag
                    if (CurrentWeb.Properties.ContainsKey(HEADER_IMAGE_KEY))
                    {
                        // The indexer overwrites an existing key and Add creates a missing one;
                        // each of the four keys follows this pattern.
                        CurrentWeb.Properties[HEADER_IMAGE_KEY] = siteLogoFieldValue.ToString();
                    }
                    else
                    {
                        CurrentWeb.Properties.Add(HEADER_IMAGE_KEY, siteLogoFieldValue.ToString());
                    }

                    if (CurrentWeb.Properties.ContainsKey(HEADER_TITLE_KEY))
                    {
                        CurrentWeb.Properties[HEADER_TITLE_KEY] = sTitle;
                    }
                    else
                    {
                        CurrentWeb.Properties.Add(HEADER_TITLE_KEY, sTitle);
                    }

                    if (CurrentWeb.Properties.ContainsKey(HEADER_SLOGAN_KEY))
                    {
                        CurrentWeb.Properties[HEADER_SLOGAN_KEY] = sSlogan;
                    }
                    else
                    {
                        CurrentWeb.Properties.Add(HEADER_SLOGAN_KEY, sSlogan);
                    }

                    if (CurrentWeb.Properties.ContainsKey(HEADER_KEYWORDS_KEY))
                    {
                        CurrentWeb.Properties[HEADER_KEYWORDS_KEY] = sKeywords;
                    }
                    else
                    {
                        CurrentWeb.Properties.Add(HEADER_KEYWORDS_KEY, sKeywords);
                    }

                    // The four assignments above are persisted together by this single Update
                    // call.
                    CurrentWeb.Properties.Update();

                    // Rereads the bag, so the presentation cells show exactly what was just saved.
                    ToggleDisplayMode(DisplayMode.Presentation);
                }
            }
            catch (Exception x)
            {
                DisplayError("An error occured while saving the header content.", x);
            }
        }

        /// <summary>
        /// Reached from the edit button, which the base constructor enables only when the page is
        /// in display mode. Switching to authoring refills the inputs from the bag, replacing
        /// whatever they held before.
        /// </summary>
        protected override void Control_Edit(object sender, EventArgs e)
        {
            try
            {
                // ToggleDisplayMode populates before it flips visibility, so the inputs are filled
                // before the authoring table shows.
                ToggleDisplayMode(DisplayMode.Authoring);
            }
            catch (Exception ex)
            {
                DisplayError("An error has occured while toggling the display to edit mode.", ex);
            }
        }

        /// <summary>
        /// Leaves the bag untouched; switching to presentation rereads the stored values, so typed
        /// changes are dropped. The base Control_Load also calls this on every postback made while
        /// the page is in edit mode.
        /// </summary>
        protected override void Control_Cancel(object sender, EventArgs e)
        {
            try
            {
                // Repopulates the presentation cells and hides the authoring table.
                ToggleDisplayMode(DisplayMode.Presentation);
            }
            catch (Exception ex)
            {
                DisplayError("An error has occured while toggling the display to presentation mode.", ex);
            }
        }

        /// <summary>
        /// Fills the three presentation cells from the bag; the keywords are read as well but only
        /// Render uses them.
        /// </summary>
        protected override void PopulatePresentationControls()
        {
            // Load in the header image and title
            string sSiteLogo = string.Empty;
            string sTitle = string.Empty;
            string sSlogan = string.Empty;
            string sKeywords = string.Empty;

            try
            {
                // Load in the values
                GetContent(out sSiteLogo, out sTitle, out sSlogan, out sKeywords);

                // Load in values
                _tblImagePresentationCell.Text = sSiteLogo;
                // The logo string above goes in unencoded because it is image markup, while title
                // and slogan are HTML-encoded: a title Q&A <Team> is sent as Q&amp;A &lt;Team&gt;
                // and shows as typed.
                _tblTitlePresentationCell.Text = HttpUtility.HtmlEncode(sTitle);
                _tblSloganPresentationCell.Text = HttpUtility.HtmlEncode(sSlogan);
            }
            catch (Exception x)
            {
                DisplayError("An error occured attempting to populate the header content", x);
            }
        }

        /// <summary>
        /// Called on the switch to authoring. Missing keys come back from GetContent as empty
        /// strings, so a header that was never saved opens with blank boxes and a selector built
        /// from an empty string.
        /// </summary>
        protected override void PopulateAuthoringControls()
        {
            ImageFieldValue siteLogoFieldValue;
            string sSiteLogo = string.Empty;
            string sTitle = string.Empty;
            string sSlogan = string.Empty;
            string sKeywords = string.Empty;
            
            try
            {
                // Load in the values
                GetContent(out sSiteLogo, out sTitle, out sSlogan, out sKeywords);

                // Load in values
                siteLogoFieldValue = new ImageFieldValue(sSiteLogo);
                // The selector receives the parsed ImageFieldValue, which Control_Save later turns
                // back into a string.
                _risSiteLogo.Value = siteLogoFieldValue;
                _edtSiteTitle.Text = sTitle;
                _edtSiteSlogan.Text = sSlogan;
                _txtSiteKeywords.Text = sKeywords;
            }
            catch (Exception x)
            {
                DisplayError("An error occured attempting to populate the header controls", x);
            }
        }

        /// <summary>
        /// Reads the header content from the site's property bag
        /// </summary>
        /// <param name="imageMarkup"></param>
        /// <param name="title"></param>
        /// <param name="slogan"></param>
        /// <param name="keywords"></param>
        private void GetContent(out string imageMarkup, out string title, out string slogan, out string keywords)
        {
            // Every output starts empty, so a missing key yields an empty string. Each key is
            // checked separately, so a bag holding only some of the values still fills those.
            imageMarkup = string.Empty;
            title = string.Empty;
            slogan = string.Empty;
            keywords = string.Empty;

            // Get values
            if (CurrentWeb.Properties.ContainsKey(HEADER_IMAGE_KEY))
            {
                imageMarkup = CurrentWeb.Properties[HEADER_IMAGE_KEY];
            }

            if (CurrentWeb.Properties.ContainsKey(HEADER_TITLE_KEY))
            {
                title = CurrentWeb.Properties[HEADER_TITLE_KEY];
            }

            if (CurrentWeb.Properties.ContainsKey(HEADER_SLOGAN_KEY))
            {
                slogan = CurrentWeb.Properties[HEADER_SLOGAN_KEY];
            }

            if (CurrentWeb.Properties.ContainsKey(HEADER_KEYWORDS_KEY))
            {
                keywords = CurrentWeb.Properties[HEADER_KEYWORDS_KEY];
            }
        }
        #endregion
    }
}
