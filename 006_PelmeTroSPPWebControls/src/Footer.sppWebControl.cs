/*
 * Provides a footer control with two modes that share one set of child controls built in the
 * constructor. Presentation mode reads two strings from the current web's property bag and shows
 * them as a " | "-separated row of links and HTML-encoded text. Authoring mode loads the same
 * strings into a grid limited to 8 links and a three-row text box. Save serializes the grid to
 * XML, writes both strings to the property bag and switches back to presentation.
 * ToggleDisplayMode fills the target mode's controls and then shows one table and hides the other.
 * The CSS setters only reach the rendered cells if they run before OnInit.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Portal.WebControls;

namespace PelmeTro.SPP.WebControls
{
    public class FooterWebControl : SPPContentAuthoringControl
    {
        #region private variables

        #region button text
        const string EDIT_BUTTON_TEXT = "Edit Footer Content";
        #endregion

        #region display text 
        const string SITE_FOOTER_TEXT = "Site Footer Text: ";
        #endregion

        #region property bag keys and values
        /// <summary>
        /// Both keys are written on every save; a missing key reads back as an empty string in
        /// GetContent.
        /// </summary>
        const string FOOTER_HYPERLINKS_KEY = "SPPFooterLinks";
        const string FOOTER_TEXT_KEY = "SPPFooterText";

        /// <summary>
        /// BuildHTML selects Hyperlink nodes with this path, then reads each node's children by the
        /// two element names below; children with other names are ignored.
        /// </summary>
        const string XPATH_HYPERLINK_NODE = "//Hyperlinks/Hyperlink";
        const string URL_ELEMENT_NAME = "Url";
        const string DISPLAY_ELEMENT_NAME = "DisplayText";
        #endregion

        #region validation texts
        /// <summary>
        /// Shown through _cvHyperlinksGrid when the grid raises MaxRecordsError.
        /// </summary>
        const string LINK_GRID_VALIDATION_ERROR = "* Maximim number of links has been reached. Please delete or modify an existing link.";
        #endregion

        #region Child controls
        private SPPGridControl _grdFooterLinks;
        private TextBox _edtFooterText;
        private Label _lblFooterText;
        private TableCell _tblLinksPresentationCell;
        private TableCell _tblTextPresentationCell;
        private RegularExpressionValidator _revFooterText;
        private CustomValidator _cvHyperlinksGrid;
        #endregion

        #region css classes
        private string _cssPresentationCell_Links;
        private string _cssAuthoringCell_Links;
        private string _cssPresentationCell_Text;
        private string _cssAuthoringCell_Text;
        private string _cssAuthoringControl_Text;
        #endregion

        #endregion

        #region CSS Classes
        /// <summary>
        /// Write-only; one value goes to both the presentation and the authoring field for the
        /// links cell.
        /// </summary>
        public string LinksCellCssClass
        {
            set
            {
                _cssPresentationCell_Links = value;
                _cssAuthoringCell_Links = value;
            }
        }

        public string TextCellCssClass
        {
            set
            {
                _cssPresentationCell_Text = value;
                _cssAuthoringCell_Text = value;
            }
        }

        /// <summary>
        /// Applied to the footer text box in OnInit.
        /// </summary>
        public string AuthoringControlTextCssClass
        {
            set
            {
                _cssAuthoringControl_Text = value;
            }
        }
        #endregion

        #region onInit
        /// <summary>
        /// Copies the stored CSS values onto the two presentation cells and the text box; a CSS
        /// property set after Init changes only the field and not the control.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Assign the css class here so it is set before the control is rendered.
            _tblLinksPresentationCell.CssClass = _cssPresentationCell_Links;
            _tblTextPresentationCell.CssClass = _cssPresentationCell_Text;
            _edtFooterText.CssClass = _cssAuthoringControl_Text;
            base.OnInit(e);
        }
        #endregion

        #region Ctor
        /// <summary>
        /// The children are created here rather than in the Create*ChildControls methods, so the
        /// CSS setters, OnInit and both population methods can use them whichever mode is built.
        /// </summary>
        public FooterWebControl()
            : base()
        {
            _grdFooterLinks = new SPPGridControl();
            _lblFooterText = new Label();

            _tblLinksPresentationCell = new TableCell();
            _tblTextPresentationCell = new TableCell();
            _revFooterText = new RegularExpressionValidator();
            _cvHyperlinksGrid = new CustomValidator();

            _edtFooterText = new TextBox();

            this.EditButtonText = EDIT_BUTTON_TEXT;

            _lblFooterText.Text = SITE_FOOTER_TEXT;
            _edtFooterText.Rows = 3;

            _cvHyperlinksGrid.ID = "cvHyperlinksGrid";
            _cvHyperlinksGrid.ErrorMessage = LINK_GRID_VALIDATION_ERROR;

            // A ninth link makes the grid raise MaxRecordsError, which Grid_MaxRowsExceeded turns
            // into a failed validator.
            _grdFooterLinks.MaxRecords = 8;
            _grdFooterLinks.MaxRecordsError += new EventHandler(Grid_MaxRowsExceeded);
            this.EnableViewState = true;
        }
        #endregion
        
        #region function methods

        #region Overridden Methods
        /// <summary>
        /// Builds the authoring table with three rows: the grid with its validator, the footer text
        /// box, and the cancel and save buttons. Any exception is passed to DisplayError instead of
        /// being thrown.
        /// </summary>
        protected override void CreateAuthoringChildControls()
        {
            TableRow rowEntryFields;
            TableRow rowValidatorFooterText;
            TableRow rowOkayCancel;

            TableCell cellGrid = CreateCell(100, HorizontalAlign.NotSet, 2);
            TableCell cellFooterText = CreateCell(50, HorizontalAlign.NotSet, 2);
            TableCell cellCancelButton = CreateCell(50, HorizontalAlign.Right, 1);
            TableCell cellOkButton = CreateCell(50, HorizontalAlign.Left, 1);

            try
            {
                rowEntryFields = CreateRow();
                rowValidatorFooterText = CreateRow();
                rowOkayCancel = CreateRow();

                cellGrid.Controls.Add(_grdFooterLinks);
                cellGrid.Controls.Add(_cvHyperlinksGrid);
                cellFooterText.Controls.Add(_edtFooterText);
                cellCancelButton.Controls.Add(_cancel);
                cellOkButton.Controls.Add(_save);

                rowEntryFields.Cells.Add(cellGrid);
                rowValidatorFooterText.Cells.Add(cellFooterText);
                rowOkayCancel.Cells.Add(cellCancelButton);
                rowOkayCancel.Cells.Add(cellOkButton);

                // Add Rows to Table
                _tblAuthoringDisplay.Rows.Add(rowEntryFields);
                _tblAuthoringDisplay.Rows.Add(rowValidatorFooterText);
                _tblAuthoringDisplay.Rows.Add(rowOkayCancel);
                // Added to Controls only once every row is in place; if an exception occurs first,
                // the table is never added.
                _tblAuthoringDisplay.Width = new Unit(100d, UnitType.Percentage);

                // Add Tables to Child Controls
                this.Controls.Add(_tblAuthoringDisplay);
            }
            catch (Exception ex)
            {
                DisplayError(@"An error occured while preparing the footer for authoring mode", ex);
            }
        }

        /// <summary>
        /// Builds the presentation table from the two shared cells that
        /// PopulatePresentationControls fills with the links HTML and the footer text.
        /// </summary>
        protected override void CreatePresentationChildControls()
        {
            try
            {
                TableRow rowEdit = CreateRow();
                TableRow rowHyperlinks = CreateRow();
                TableRow rowFooterText = CreateRow();

                TableCell cellEdit = CreateCell(100, HorizontalAlign.Center, 1);
                cellEdit.Controls.Add(_edit);
                rowEdit.Cells.Add(cellEdit);

                rowHyperlinks.Cells.Add(_tblLinksPresentationCell);
                rowFooterText.Cells.Add(_tblTextPresentationCell);

                // Only logged-in users get the edit button row; everyone else sees just the links
                // and the text.
                if (UserLoggedIn)
                {
                    _tblPresentationDisplay.Rows.Add(rowEdit);
                }
                _tblPresentationDisplay.Rows.Add(rowHyperlinks);
                _tblPresentationDisplay.Rows.Add(rowFooterText);
                _tblPresentationDisplay.Width = new Unit(100d, UnitType.Percentage);
                _tblPresentationDisplay.CellPadding = 1;  // This is to allow some of the white space around the text
                _tblPresentationDisplay.CellSpacing = 1; // to be shown.

                this.Controls.Add(_tblPresentationDisplay);
            }
            catch (Exception ex)
            {
                DisplayError(@"An error occured while preparing the footer for presentation mode", ex);

            }
        }

        /// <summary>
        /// Writes nothing unless the page is valid. A grid over its limit fails validation, so the
        /// control stays in authoring mode and the stored values are unchanged.
        /// </summary>
        protected override void Control_Save(object sender, EventArgs e)
        {
            // Initialize whatever properties we're going to save
            string sHyperlinks = string.Empty;
            string sFooterText = string.Empty;
            
            try
            {
                if (Page.IsValid)
                {
                    // An empty grid stores an empty string rather than serialized XML, and
                    // PopulatePresentationControls then skips BuildHTML.
                    if (_grdFooterLinks.Content.Length > 0)
                    {
                        sHyperlinks = this.SerializeArray(_grdFooterLinks.Content);
                    }
                    sFooterText = _edtFooterText.Text;

                    #region update CurrentWeb Property Bag
                    // Update the Property bag of the current page
                    if (CurrentWeb.Properties.ContainsKey(FOOTER_HYPERLINKS_KEY))
                    {
                        CurrentWeb.Properties[FOOTER_HYPERLINKS_KEY] = sHyperlinks;
                    }
                    else
                    {
                        CurrentWeb.Properties.Add(FOOTER_HYPERLINKS_KEY, sHyperlinks);
                    }

                    if (CurrentWeb.Properties.ContainsKey(FOOTER_TEXT_KEY))
                    {
                        CurrentWeb.Properties[FOOTER_TEXT_KEY] = sFooterText;
                    }
                    else
                    {
                        CurrentWeb.Properties.Add(FOOTER_TEXT_KEY, sFooterText);
                    }

                    // Saves the property bag changes to the web; without this call the two values
                    // would not be saved.
                    CurrentWeb.Properties.Update();
                    #endregion

                    // Switching back reloads presentation content from the property bag just
                    // written, not from the edit controls.
                    ToggleDisplayMode(DisplayMode.Presentation);
                }
            }
            catch(Exception ex)
            {
                DisplayError(@"An error occured while saving the footer content.", ex);
            }
        }

        protected override void Control_Edit(object sender, EventArgs e)
        {
            try
            {
                ToggleDisplayMode(DisplayMode.Authoring);
            }
            catch(Exception ex)
            {
                DisplayError(@"An error has occured while toggling the display to edit mode.", ex);
            }
        }

        protected override void Control_Cancel(object sender, System.EventArgs e)
        {
            try
            {
                ToggleDisplayMode(DisplayMode.Presentation);
            }
            catch (Exception ex)
            {
                DisplayError(@"An error has occured while toggling the display to presentation mode.", ex);
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Display an error when the max number of links are exceeded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Grid_MaxRowsExceeded(object sender, EventArgs e)
        {
            // A failed validator makes Page.IsValid false, which blocks Control_Save and shows
            // LINK_GRID_VALIDATION_ERROR.
            _cvHyperlinksGrid.IsValid = false;
        }
        #endregion

        #region Control Population Methods
        /// <summary>
        /// Fills the presentation cells from the stored values. The links go through BuildHTML,
        /// which encodes each URL and label, and the footer text is HTML-encoded because
        /// TableCell.Text is rendered as raw markup.
        /// </summary>
        protected override void PopulatePresentationControls()
        {
            // Strings to hold property bag values
            string sHyperlinks = string.Empty;
            string sFooterText = string.Empty;

            try
            {
                GetContent(out sHyperlinks, out sFooterText);
                if (sHyperlinks != string.Empty)
                {
                    _tblLinksPresentationCell.Text = BuildHTML(sHyperlinks);
                }
                else
                {
                    _tblLinksPresentationCell.Text = string.Empty;
                }
                _tblTextPresentationCell.Text = HttpUtility.HtmlEncode(sFooterText);
            }
            catch (Exception ex)
            {
                DisplayError(@"An error occured attempting to populate the footer content", ex);
            }
        }

        /// <summary>
        /// Loads the stored links into the grid by deserializing the XML string, and loads the
        /// stored text into the text box. The grid is left as it is when no links are stored.
        /// </summary>
        protected override void PopulateAuthoringControls()
        {
            SerializableHyperlinks hidHyperlinks;
            string sHyperlinks = string.Empty;
            string sFooterText = string.Empty;

            try
            {
                GetContent(out sHyperlinks, out sFooterText);
                if (sHyperlinks != string.Empty)
                {
                    hidHyperlinks = this.DeserializeString(sHyperlinks);
                    _grdFooterLinks.Content = hidHyperlinks._hyperlinks;
                }
                // Text that is only whitespace, such as "   ", counts as empty and gets the
                // placeholder.
                if (sFooterText.Trim() == string.Empty)
                {
                    // shown as a prompt only, so that a box left as it is saves no footer text
                    _edtFooterText.Text = string.Empty;
                    _edtFooterText.Attributes["placeholder"] = "<Enter your footer text here>";
                }
                else
                {
                    _edtFooterText.Text = sFooterText;
                }
            }
            catch (Exception ex)
            {
                DisplayError(@"An error occured attempting to populate the footer controls", ex);
            }
        }
        #endregion

        #region Serialization Methods
        /// <summary>
        /// Extract the hyperlinks property and footer values from the 
        /// property bag.
        /// </summary>
        /// <param name="hyperlinks"></param>
        /// <param name="footerText"></param>
        private void GetContent(out string hyperlinks, out string footerText)
        {
            hyperlinks = string.Empty;
            footerText = string.Empty;

            // Get footer values from page property bag
            if (CurrentWeb.Properties.ContainsKey(FOOTER_HYPERLINKS_KEY))
            {
                hyperlinks = CurrentWeb.Properties[FOOTER_HYPERLINKS_KEY];
            }
            if (CurrentWeb.Properties.ContainsKey(FOOTER_TEXT_KEY))
            {
                footerText = CurrentWeb.Properties[FOOTER_TEXT_KEY];
            }
        }

        /// <summary>
        /// Build a array of hyperlink items from a serialized version of a footer section
        /// </summary>
        /// <param name="serializedArray"></param>
        /// <returns></returns>
        private SerializableHyperlinks DeserializeString(string serializedArray)
        {
            NameTable nt = new NameTable();
            XmlNamespaceManager ns = new XmlNamespaceManager(nt);
            ns.AddNamespace(string.Empty, string.Empty);
            XmlParserContext context = new XmlParserContext(null, ns, string.Empty, XmlSpace.None);

            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(SerializableHyperlinks));

            XmlTextReader reader = new XmlTextReader(serializedArray, XmlNodeType.Document, context);
            reader.XmlResolver = null;
            return (SerializableHyperlinks)serializer.Deserialize(reader);
        }

        /// <summary>
        /// Build a serialized version of a hyperlinktime array.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private string SerializeArray(HyperlinkItem[] items)
        {
            SerializableHyperlinks serialized = new SerializableHyperlinks(items);

            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(SerializableHyperlinks));

            MemoryStream stm = new MemoryStream();
            StreamWriter stmWriter = new StreamWriter(stm);
            ser.Serialize(stmWriter, serialized);

            stm.Position = 0;
            XmlDocument doc = new XmlDocument();
            doc.Load(stm);

            return doc.InnerXml;
        }
        #endregion

        #region HTML Building Methods
        /// <summary>
        /// Simple method to go through valid hyperlinks and display them as a delimited list of links
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        private string BuildHTML(string xml)
        {
            string sHREF = string.Empty;
            string sDescription = string.Empty;
            string sHTML = string.Empty;
            string sLink = string.Empty;
            XmlDocument hyperlinkXML = new XmlDocument();
            hyperlinkXML.XmlResolver = null;
            hyperlinkXML.LoadXml(xml);
            // This XPath statement needs to be case-sensitive.
            XmlNodeList hyperlinkNodes = hyperlinkXML.SelectNodes( XPATH_HYPERLINK_NODE );

            foreach (XmlNode hyperlinkNode in hyperlinkNodes)
            {
                foreach (XmlNode child in hyperlinkNode.ChildNodes)
                {
                    switch (child.Name)
                    {
                        case URL_ELEMENT_NAME:
                            sHREF = child.InnerText;
                            break;
                        case DISPLAY_ELEMENT_NAME:
                            sDescription = child.InnerText;
                            break;
                    }
                }

                if (sHREF != string.Empty && !(sHREF.StartsWith(@"http")))
                    sHREF = string.Format("http://{0}", sHREF);
                sLink = string.Format("<a href='{0}'>{1}</a> | ", HttpUtility.HtmlAttributeEncode(sHREF), HttpUtility.HtmlEncode(sDescription));

                sHTML = sHTML + sLink;
            }

            return (sHTML.Length > 0 ? sHTML.Substring(0, sHTML.Length - 3) : string.Empty);
        }
        #endregion
        
        #region Toggling Utilities
        /// <summary>
        /// Switches the Web Part's display mode among Authoring or Presentation.
        /// </summary>
        /// <param name="mode"></param>
        protected override void ToggleDisplayMode(DisplayMode mode)
        {
            if (mode == DisplayMode.Authoring)
            {
                this.PopulateAuthoringControls();
            }
            else
            {
                this.PopulatePresentationControls();
            }

            _tblAuthoringDisplay.Visible = mode == DisplayMode.Authoring;
            _tblPresentationDisplay.Visible = mode == DisplayMode.Presentation;

            _grdFooterLinks.Visible = (mode == DisplayMode.Authoring);
        }
        #endregion

        #endregion
    }
}
