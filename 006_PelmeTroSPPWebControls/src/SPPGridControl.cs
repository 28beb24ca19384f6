using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace PelmeTro.SPP.WebControls
{
    public class SPPGridControl : BaseWebControl 
    {
        #region Public Types
        /// <summary>
        /// Command Types (buttons) are used by template for building the buttons
        /// </summary>
        public enum CommandType
        {
            Edit, Delete, UpdateCancel
        }

        /// <summary>
        /// Optional validation that can be used in Edit mode
        /// </summary>
        public enum ValidationType
        {
            None, Number, Url
        }
        #endregion

        #region Private members
        // Regular Expressions
        private const string REGEX_URL = @"(((https?|http):((//)|(\\\\))|(www.))+[\w\d:#@%/;$()~_?\+-=\\\.&]*)";
        private const string REGEX_NUMBER = @"\d{1,9}";

        // Err messages
        private const string REGEX_NUMBER_MESSAGE = "Digits only (at most 9).";
        private const string REGEX_URL_MESSAGE = "Url is not valid.";

        // Labels
        private const string URL_LABEL = "URL :";
        private const string DISPLAYTEXT_LABEL = "Display text :";
        private const string SORTINDEX_LABEL = "Sort index :";

        // Images
        private const string DEL_IMAGE_URL = "~/_layouts/images/Delete.gif";
        private const string CANCEL_IMAGE_URL = "~/_layouts/images/Cancel.gif";
        private const string SAVE_IMAGE_URL = "~/_layouts/images/Save.gif";
        private const string EDIT_IMAGE_URL = "~/_layouts/images/Edit.gif";
        private const string ADD_RECORD_IMAGE_URL = "~/_layouts/images/AddRecord.gif";
        //Tooltips
        private const string SAVE_TOOLTIP = "Save record";
        private const string DEL_TOOLTIP = "Delete record";
        private const string CANCEL_TOOLTIP = "Cancel action";
        private const string EDIT_TOOLTIP = "Edit record";
        private const string ADD_TOOLTIP = "Add new record";

        // viewstate key
        private const string VIEWSTATE_KEY = "Data";

        // GridView displayed on the main page of the SPP Admin
        private GridView _grdLink = new GridView();

        // Container for the AddRecord part of the view
        private Panel _pnlAddRecord = new Panel();

        // Labels for AddRecord panel
        private Label _lblURL = new Label();
        private Label _lblDisplayText = new Label();
        private Label _lblSortIndex = new Label();

        // Textboxex that reside inside pnlAddRecord
        private TextBox _txtUrl = new TextBox();
        private TextBox _txtDisplayText = new TextBox();
        private TextBox _txtSortIndex = new TextBox();

        // Validation Controls, one per textbox
        private RequiredFieldValidator _rfvUrl = new RequiredFieldValidator();
        private RequiredFieldValidator _rfvDisplayText = new RequiredFieldValidator();
        private RequiredFieldValidator _rfvSortIndex = new RequiredFieldValidator();

        // Validation Regular expressions - so only numbers can be entered in SortIndex
        private RegularExpressionValidator _regexUrl = new RegularExpressionValidator();
        private RegularExpressionValidator _regexSortIndex = new RegularExpressionValidator();

        // Save/Cancel buttons for pnlAddRecord
        private ImageButton _btnInsert = new ImageButton();
        private ImageButton _btnCancel = new ImageButton();

        // Maximum number of records that can be created
        private int _maxRecords = 8;

        // Event handler to notify parent control (Admin) if too many records exist or if
        // user tries to add more records then is possible to create.
        public event EventHandler MaxRecordsError;
        #endregion

        #region Public properties
        /// <summary>
        /// Array of HyperlinkItem objects that mirrors the column structure
        /// of the links table in the data store
        /// </summary>
        public HyperlinkItem[] Content
        {
            get
            {
                object o = ViewState[VIEWSTATE_KEY];
                HyperlinkItem[] items;

                if (o == null || o.GetType() != typeof(HyperlinkItem[]))
                {
                    items = new HyperlinkItem[0];
                    ViewState[VIEWSTATE_KEY] = items;
                }
                else
                    items = (HyperlinkItem[])o;

                return items;
            }
            set
            {
                ViewState[VIEWSTATE_KEY] = value;
            }
        }
        #endregion

        /// <summary>
        /// Sets the max number of rows to be displayed in the grid
        /// </summary>
        public int MaxRecords
        {
            set
            {
                _maxRecords = value;
            }
        }

        public override bool Visible
        {
            set
            {
                _grdLink.Visible = value;
                BindGrid();
                base.Visible = value;
            }
            get
            {
                return base.Visible;
            }
        }

        #region Life Cycle Events
        /// <summary>
        /// Overriden to aggregate all the funcitonality on load of the page
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            initSource();
        }

        /// <summary>
        /// Each web control has its own life cycle and it is not aware
        /// of other web controls on page, hence using unique ids for
        /// each web control is necessary.
        /// </summary>
        private void InitializeControls()
        {
            // initialize controls only once. Widgets are web controls
            // resued by several pages/web parts
            _grdLink = new GridView();
            _pnlAddRecord = new Panel();
            _lblURL = new Label();
            _lblDisplayText = new Label();
            _lblSortIndex = new Label();
            _txtUrl = new TextBox();
            _txtDisplayText = new TextBox();
            _txtSortIndex = new TextBox();
            _rfvUrl = new RequiredFieldValidator();
            _rfvDisplayText = new RequiredFieldValidator();
            _rfvSortIndex = new RequiredFieldValidator();
            _regexUrl = new RegularExpressionValidator();
            _regexSortIndex = new RegularExpressionValidator();
            _btnInsert = new ImageButton();
            _btnCancel = new ImageButton();
            
            _grdLink.ID = this.ID + "linksGrid";         
            _pnlAddRecord.ID = this.ID + "_pnlAddRecord";
            _txtUrl.ID = this.ID + "_txtUrl";          
            _txtDisplayText.ID = this.ID + "_txtDisplayText";
            _txtSortIndex.ID = this.ID + "_txtSortIndex";
            _rfvUrl.ID = this.ID + "_rfvUrl";
            _rfvDisplayText.ID = this.ID + "_rfvDisplayText";
            _rfvSortIndex.ID = this.ID + "_rfvSortIndex";
            _regexSortIndex.ID = this.ID + "_regexSortIndex";
            _regexUrl.ID = this.ID + "_regexURL";
            _btnCancel.ID = this.ID + "_btnCancel";
            _btnInsert.ID = this.ID + "_btnInsert";

            // Add the grid to the web control
            this.Controls.Add(_grdLink);

            // create the flow layout
            Literal l = new Literal();
            l.Text = "<br/>";
            this.Controls.Add(l);
            HtmlTable table = new HtmlTable();
            HtmlTableRow row1 = new HtmlTableRow();
            HtmlTableRow row2 = new HtmlTableRow();
            HtmlTableRow row3 = new HtmlTableRow();
            HtmlTableRow row4 = new HtmlTableRow();
            HtmlTableCell cell1 = new HtmlTableCell();
            HtmlTableCell cell2 = new HtmlTableCell();
            HtmlTableCell cell3 = new HtmlTableCell();
            HtmlTableCell cell4 = new HtmlTableCell();
            HtmlTableCell cell5 = new HtmlTableCell();
            HtmlTableCell cell6 = new HtmlTableCell();
            HtmlTableCell cell7 = new HtmlTableCell();

            cell1.Attributes.Add("class", "spp-sitefont");
            cell2.Attributes.Add("class", "spp-sitefont");
            cell3.Attributes.Add("class", "spp-sitefont");
            cell4.Attributes.Add("class", "spp-sitefont");
            cell5.Attributes.Add("class", "spp-sitefont");
            cell6.Attributes.Add("class", "spp-sitefont");
            cell7.Attributes.Add("class", "spp-sitefont");

            cell1.Controls.Add(this._lblURL);
            cell2.Controls.Add(this._txtUrl);
            cell2.Controls.Add(this._rfvUrl);
            cell2.Controls.Add(this._regexUrl);
            cell3.Controls.Add(this._lblDisplayText);
            cell4.Controls.Add(this._txtDisplayText);
            cell4.Controls.Add(this._rfvDisplayText);
            cell5.Controls.Add(this._lblSortIndex);
            cell6.Controls.Add(this._txtSortIndex);
            cell6.Controls.Add(this._rfvSortIndex);
            cell6.Controls.Add(this._regexSortIndex);
            cell7.ColSpan = 2;
            cell7.Controls.Add(_btnInsert);
            cell7.Controls.Add(_btnCancel);

            row1.Cells.Add(cell1);
            row1.Cells.Add(cell2);
            row2.Cells.Add(cell3);
            row2.Cells.Add(cell4);
            row3.Cells.Add(cell5);
            row3.Cells.Add(cell6);
            row4.Cells.Add(cell7);
            
            table.Rows.Add(row1);
            table.Rows.Add(row2);
            table.Rows.Add(row3);
            table.Rows.Add(row4);

            _pnlAddRecord.Controls.Add(table);
            this.Controls.Add(_pnlAddRecord);

            // SetupValidators
            _rfvUrl.ControlToValidate = _txtUrl.ID;
            _regexUrl.ControlToValidate = _txtUrl.ID;
            _rfvDisplayText.ControlToValidate = _txtDisplayText.ID;
            _rfvSortIndex.ControlToValidate = _txtSortIndex.ID;
            _regexSortIndex.ControlToValidate = _txtSortIndex.ID;
            // the add panel validates on its own, so that it does not block a row's update
            _rfvUrl.ValidationGroup = _pnlAddRecord.ID;
            _regexUrl.ValidationGroup = _pnlAddRecord.ID;
            _rfvDisplayText.ValidationGroup = _pnlAddRecord.ID;
            _rfvSortIndex.ValidationGroup = _pnlAddRecord.ID;
            _regexSortIndex.ValidationGroup = _pnlAddRecord.ID;
            _btnInsert.ValidationGroup = _pnlAddRecord.ID;
            _rfvUrl.Text = "*";
            _rfvDisplayText.Text = "*";
            _rfvSortIndex.Text = "*";
            _regexSortIndex.Text = REGEX_NUMBER_MESSAGE;
            _regexUrl.Text = REGEX_URL_MESSAGE;
            _regexUrl.ValidationExpression = REGEX_URL;
            _regexSortIndex.ValidationExpression = REGEX_NUMBER;

            // Setup labels
            _lblDisplayText.Text = DISPLAYTEXT_LABEL;
            _lblURL.Text = URL_LABEL;
            _lblSortIndex.Text = SORTINDEX_LABEL;

            // Setup image buttons
            _btnCancel.ImageUrl = CANCEL_IMAGE_URL;
            _btnCancel.ToolTip = CANCEL_TOOLTIP;
            _btnCancel.CausesValidation = false;
            _btnInsert.ImageUrl = SAVE_IMAGE_URL;
            _btnInsert.ToolTip = SAVE_TOOLTIP;

            //Hide Add record panel as it is not needed at first
            _pnlAddRecord.Visible = false;

            // Disable default rendering columns from db source
            _grdLink.AutoGenerateColumns = false;
            // the add button lives in the header, so an empty grid still shows it
            _grdLink.ShowHeaderWhenEmpty = true;

            // configure styles
            _grdLink.HeaderStyle.CssClass = "zz1_LHSNav_1 spp-sitefont spp-lhsnav-staticmenuitemstyle ms-topnav zz1_LHSNav_3";
            _grdLink.RowStyle.CssClass = "spp-sitefont";
        }

        /// <summary>
        /// All the events of the web control must be hooked up in OnInit
        /// If not here, there has to be another hook up
        /// right after InitializeControls() is called.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            InitializeControls();

            //--Hookup events
            this._btnCancel.Click += new ImageClickEventHandler(_btnCancel_Click);
            this._btnInsert.Click += new ImageClickEventHandler(_btnInsert_Click);
            this._grdLink.RowEditing += new GridViewEditEventHandler(_grdLink_RowEditing);
            this._grdLink.RowCancelingEdit += new GridViewCancelEditEventHandler(_grdLink_RowCancelingEdit);
            this._grdLink.RowUpdating += new GridViewUpdateEventHandler(_grdLink_RowUpdating);
            this._grdLink.RowDeleting += new GridViewDeleteEventHandler(_grdLink_RowDeleting);
            this._grdLink.RowCommand += new GridViewCommandEventHandler(_grdLink_RowCommand);

            // Add the built template to the grid, order does matter
            // buttons need to be added first
            TemplateField buttonTemplateField = new TemplateField();
            buttonTemplateField.EditItemTemplate = new GridViewCommandTemplate(DataControlRowType.DataRow, CommandType.UpdateCancel);
            buttonTemplateField.HeaderTemplate = new GridViewCommandTemplate(DataControlRowType.Header);
            buttonTemplateField.ItemTemplate = new GridViewCommandTemplate(DataControlRowType.DataRow, CommandType.Edit);
            _grdLink.Columns.Add(buttonTemplateField);
            
            TemplateField urlField = new TemplateField();
            urlField.EditItemTemplate = new GridViewValidatingTemplate(DataControlRowType.DataRow, "Url", "txtUrl", ValidationType.Url);
            urlField.HeaderTemplate = new GridViewValidatingTemplate(DataControlRowType.Header, "Url");
            urlField.ItemTemplate = new GridViewLabelTemplate(DataControlRowType.DataRow, "Url");
            _grdLink.Columns.Add(urlField);

            TemplateField displayTextField = new TemplateField();
            displayTextField.EditItemTemplate = new GridViewValidatingTemplate(DataControlRowType.DataRow, "DisplayText", "txtDisplayText", ValidationType.None);
            displayTextField.HeaderTemplate = new GridViewValidatingTemplate(DataControlRowType.Header, "Display Text");
            displayTextField.ItemTemplate = new GridViewLabelTemplate(DataControlRowType.DataRow, "DisplayText");
            _grdLink.Columns.Add(displayTextField);

            TemplateField sortIndexField = new TemplateField();
            sortIndexField.EditItemTemplate = new GridViewValidatingTemplate(DataControlRowType.DataRow, "SortIndex", "txtSortIndex", ValidationType.Number);
            sortIndexField.HeaderTemplate = new GridViewValidatingTemplate(DataControlRowType.Header, "Sort Index");
            sortIndexField.ItemTemplate = new GridViewLabelTemplate(DataControlRowType.DataRow, "SortIndex");
            _grdLink.Columns.Add(sortIndexField);

            TemplateField delButtonTemplateField = new TemplateField();
            delButtonTemplateField.EditItemTemplate = new GridViewCommandTemplate(DataControlRowType.DataRow, CommandType.Delete);
            delButtonTemplateField.ItemTemplate = new GridViewCommandTemplate(DataControlRowType.DataRow, CommandType.Delete);
            _grdLink.Columns.Add(delButtonTemplateField);
        }

        #endregion

        #region Control Event Handlers
        /// <summary>
        /// Event handler that adds a record 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnInsert_Click(object sender, ImageClickEventArgs e)
        {
            if (!Page.IsValid) return;

            // insert new item into the array
            Guid g = Guid.NewGuid();
            string strUrl = _txtUrl.Text;
            string strText = _txtDisplayText.Text;
            int intOrd = Convert.ToInt32(_txtSortIndex.Text);

            HyperlinkItem item = new HyperlinkItem(g, strUrl, strText ,intOrd);
            List<HyperlinkItem> list = CollectionHelper.ConvertArrayToList<HyperlinkItem>(this.Content);
            list.Add(item);

            HyperlinkItem [] itemArray = CollectionHelper.ConvertListToArray<HyperlinkItem>(list);
            this.Content = itemArray;

            BindGrid();

            _txtUrl.Text = String.Empty;
            _txtDisplayText.Text = String.Empty;
            _txtSortIndex.Text = String.Empty;
            _pnlAddRecord.Visible = false;
        }

        /// <summary>
        /// Event handler that cleans up the input fields and
        /// hides the add record panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnCancel_Click(object sender, ImageClickEventArgs e)
        {
            _txtUrl.Text = String.Empty;
            _txtDisplayText.Text = String.Empty;
            _txtSortIndex.Text = String.Empty;
            _pnlAddRecord.Visible = false;
        }

        /// <summary>
        /// Event handler to display an error to the admin if trying to exceed
        /// preset maximum or start editing mode.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _grdLink_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            switch (e.CommandName.ToLower())
            {
                case "addrecord":
                    if (this.Content.Length < _maxRecords)
                    {
                        // close the currently open editmode
                        _grdLink.EditIndex = -1;
                        _pnlAddRecord.Visible = true;
                    }
                    else if(MaxRecordsError != null)
                        {
                            MaxRecordsError(this, e);
                        }
                    BindGrid();
                    break;
            }
        }

        /// <summary>
        /// Event handler that deletes selected row and updates the grid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _grdLink_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            Guid key = new Guid(_grdLink.DataKeys[e.RowIndex].Value.ToString());

            DataTable dt = CollectionHelper.ConvertTo<HyperlinkItem>(this.Content);
            DataRow[] dr = dt.Select("Id = '" + key.ToString() + "'");
            dt.Rows.Remove(dr[0]);
            dt.AcceptChanges();
            HyperlinkItem[] items = CollectionHelper.ConvertListToArray<HyperlinkItem>((List<HyperlinkItem>)CollectionHelper.ConvertTo<HyperlinkItem>(dt));           
            this.Content = items;

            _grdLink.EditIndex = -1;
            BindGrid();
        }

        /// <summary>
        /// Event handler that updates the record of the selected row and
        /// updates the grid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _grdLink_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            //Find once again in the collection so that we 
            // select the correct row and update it
            Guid key = new Guid(_grdLink.DataKeys[e.RowIndex].Value.ToString());

            // find controls in the row that is in edit mode now
            TextBox txtUrl = _grdLink.Rows[e.RowIndex].Cells[2].FindControl("txtUrl") as TextBox;
            TextBox txtText = _grdLink.Rows[e.RowIndex].Cells[2].FindControl("txtDisplayText") as TextBox;
            TextBox txtOrder = _grdLink.Rows[e.RowIndex].Cells[2].FindControl("txtSortIndex") as TextBox;
            String strUrl = txtUrl.Text;
            String strText = txtText.Text;
            Int32 intOrd = Convert.ToInt32(txtOrder.Text);

            // old data is in Content 
            DataTable dt = CollectionHelper.ConvertTo<HyperlinkItem>(this.Content);
            DataRow[] dr = dt.Select("Id = '" + key.ToString() + "'");
            dr[0]["Url"] = strUrl;
            dr[0]["DisplayText"] = strText;
            dr[0]["SortIndex"] = intOrd;
            dt.AcceptChanges();

            HyperlinkItem[] items = CollectionHelper.ConvertListToArray<HyperlinkItem>((List<HyperlinkItem>)CollectionHelper.ConvertTo<HyperlinkItem>(dt));
            this.Content = items;

            _grdLink.EditIndex = -1;
            BindGrid();
        }

        /// <summary>
        /// Event handler that reverts back to non-edit mode.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _grdLink_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            _grdLink.EditIndex = -1;
            BindGrid();
            
        }

        /// <summary>
        /// Event handler to set the selected row of the gridview to edit mode
        /// and binds it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _grdLink_RowEditing(object sender, GridViewEditEventArgs e)
        {
            _grdLink.EditIndex = e.NewEditIndex;
            _grdLink.Rows[e.NewEditIndex].Cells[2].FindControl("txtUrl");
            BindGrid();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Manage init data on the very first load of the grid.
        /// </summary>
        private void initSource()
        {
            if (!Page.IsPostBack)
            {
                BindGrid();
            }
        }

        /// <summary>
        /// Small helper method to bind the grid and keep it in sync with
        /// all the methods of this web control.
        /// </summary>
        private void BindGrid()
        {
            DataTable dt = CollectionHelper.ConvertTo<HyperlinkItem>(this.Content);
            string[] keys = { "Id" };
            _grdLink.DataKeyNames = keys;
            _grdLink.DataSource = dt;
            _grdLink.DataBind();
        }

        #endregion

        #region Template classes
        /// <summary>
        /// Template class for displaying Validation Errors
        /// </summary>
        public class GridViewValidatingTemplate : ITemplate
        {
            private DataControlRowType templateType;
            private string columnName;
            private string textboxId;
            private ValidationType validationType;

            /// <summary>
            /// Binds templates with the grid
            /// </summary>
            /// <param name="type"></param>
            /// <param name="colname"></param>
            public GridViewValidatingTemplate(DataControlRowType type, string colname)
            {
                templateType = type;
                columnName = colname;
            }

            /// <summary>
            /// Binds templates with the grid
            /// </summary>
            /// <param name="type"></param>
            /// <param name="colname"></param>
            /// <param name="TextBoxId"></param>
            /// <param name="ValidateType">Number or Url expression</param>
            public GridViewValidatingTemplate(DataControlRowType type, string colname, string TextBoxId, ValidationType ValidateType)
            {
                templateType = type;
                columnName = colname;
                textboxId = TextBoxId;
                validationType = ValidateType;
            }

            public void InstantiateIn(System.Web.UI.Control container)
            {
                switch (templateType)
                {
                    case DataControlRowType.Header:
                        // Creates a new label control and add it to the container.
                        Literal lc = new Literal();

                        // Sets the default values for header text.
                        lc.Text = "<b>" + columnName + "</b>";
                        container.Controls.Add(lc);
                        break;

                    case DataControlRowType.DataRow:
                        // Creates a new TextBox control and add it to the container.
                        //Defaults can be overidden at the time of the creation of the template
                        TextBox txt = new TextBox();
                        if (textboxId.Length > 0)
                        {
                            txt.ID = textboxId;
                        }
                        else
                        {
                            txt.ID = "txt" + columnName;
                        }
                        txt.DataBinding += new EventHandler(displayControl_DataBinding);
                        container.Controls.Add(txt);                        

                        // Required Field Validation
                        RequiredFieldValidator rfv = new RequiredFieldValidator();
                        rfv.Text = "*";
                        rfv.ControlToValidate = txt.ID;
                        container.Controls.Add(rfv);

                        Literal l = new Literal();
                        l.Text = "<br/>";
                        container.Controls.Add(l);

                        // Masked Field Validation
                        if (validationType == ValidationType.Number)
                        {
                            RegularExpressionValidator rev = new RegularExpressionValidator();
                            rev.Text = REGEX_NUMBER_MESSAGE;
                            rev.ValidationExpression = REGEX_NUMBER;
                            rev.ControlToValidate = txt.ID;
                            container.Controls.Add(rev);
                        }
                        else if (validationType == ValidationType.Url)
                        {
                            RegularExpressionValidator rev = new RegularExpressionValidator();
                            rev.Text = REGEX_URL_MESSAGE;
                            rev.ValidationExpression = REGEX_URL;
                            rev.ControlToValidate = txt.ID;
                            container.Controls.Add(rev);
                        }

                        break;
                }
            }

            private void displayControl_DataBinding(object sender, EventArgs e)
            {
                TextBox txt = (TextBox) sender;

                // Gets the Container object that contains these controls.
                GridViewRow row = (GridViewRow)txt.NamingContainer;

                // Gets the field value and sets it to the Text properties before rendering it.
                string text = DataBinder.Eval(row.DataItem, columnName).ToString();
                txt.Text = text;
            }
        }


        /// <summary>
        /// Template class that provides standard label rendering capabilities
        /// </summary>
        public class GridViewLabelTemplate : ITemplate
        {
            private DataControlRowType templateType;
            private string columnName;

            /// <summary>
            /// Binds templates with the grid
            /// </summary>
            /// <param name="type"></param>
            /// <param name="colname"></param>
            public GridViewLabelTemplate(DataControlRowType type, string colname)
            {
                templateType = type;
                columnName = colname;
            }

            public void InstantiateIn(System.Web.UI.Control container)
            {
                switch (templateType)
                {
                    case DataControlRowType.Header:
                        // Creates a new label control and add it to the container.
                        Literal lc = new Literal();

                        // Sets the default values for header text.
                        lc.Text = "<b>" + columnName + "</b>"; 
                        container.Controls.Add(lc);
                        break;

                    case DataControlRowType.DataRow:
                        // Creates a new LABEL control and add it to the container.
                        
                        Label lbl = new Label(); 
                        lbl.DataBinding += new EventHandler(displayControl_DataBinding);
                        container.Controls.Add(lbl);
                       
                        break;
                }
            }

            private void displayControl_DataBinding(object sender, EventArgs e)
            {
                Label lbl = (Label)sender;


                // Gets the Container object that contains these controls.
                GridViewRow row = (GridViewRow)lbl.NamingContainer;

                // Gets the field value and sets it to the Text properties before rendering it.
                string text = DataBinder.Eval(row.DataItem, columnName).ToString();
                lbl.Text = HttpUtility.HtmlEncode(text);
            }
        }
        

        /// <summary>
        /// Template class that provides standard command buttons
        /// </summary>
        public class GridViewCommandTemplate : ITemplate
        {
            private DataControlRowType templateType;
            private CommandType commandType;

            /// <summary>
            /// Used to set one of three rendering types
            /// </summary>
            /// <param name="type"></param>
            /// <param name="command"></param>
            public GridViewCommandTemplate(DataControlRowType type, CommandType command)
            {
                templateType = type;
                commandType = command;
            }

            /// <summary>
            /// Used only in the header version where it just shows an "add button"
            /// </summary>
            /// <param name="type"></param>
            public GridViewCommandTemplate(DataControlRowType type)
            {
                templateType = type;
            }

            public void InstantiateIn(System.Web.UI.Control container)
            {
                switch (templateType)
                {
                    case DataControlRowType.Header:
                        ImageButton imgbAdd = new ImageButton();
                        imgbAdd.ImageUrl = ADD_RECORD_IMAGE_URL;
                        imgbAdd.CommandName = "AddRecord";                        
                        imgbAdd.ToolTip = ADD_TOOLTIP;
                        imgbAdd.CausesValidation = true;
                        container.Controls.Add(imgbAdd);
                        break;
                    case DataControlRowType.DataRow:
                        switch (commandType)
                        {
                            case CommandType.Edit:
                                ImageButton imgbEdit = new ImageButton();
                                imgbEdit.ImageUrl = EDIT_IMAGE_URL;
                                imgbEdit.CommandName = "Edit";
                                imgbEdit.ToolTip = EDIT_TOOLTIP;
                                imgbEdit.CausesValidation = false;
                               
                                container.Controls.Add(imgbEdit);
                                break;

                            case CommandType.Delete:
                                ImageButton imgbDel = new ImageButton();
                                imgbDel.ImageUrl = DEL_IMAGE_URL;
                                imgbDel.CommandName = "Delete";
                                imgbDel.OnClientClick = "return confirm('Delete this item ?');";
                                imgbDel.ToolTip = DEL_TOOLTIP;
                                imgbDel.CausesValidation = false;                          
                                container.Controls.Add(imgbDel);
                                break;

                            case CommandType.UpdateCancel:
                                ImageButton imgbUpdate = new ImageButton();
                                imgbUpdate.ImageUrl = SAVE_IMAGE_URL;
                                imgbUpdate.CommandName = "Update";
                                imgbUpdate.CausesValidation = true;
                                imgbUpdate.ToolTip = SAVE_TOOLTIP;
                                container.Controls.Add(imgbUpdate);

                                Literal lit = new Literal();
                                lit.Text = "&nbsp;&nbsp;";
                                container.Controls.Add(lit);

                                ImageButton imgbCancel = new ImageButton();
                                imgbCancel.ImageUrl = CANCEL_IMAGE_URL;
                                imgbCancel.CommandName = "Cancel";
                                imgbCancel.ToolTip = CANCEL_TOOLTIP;
                                imgbCancel.CausesValidation = false;
                                container.Controls.Add(imgbCancel);
                                break;

                        }
                        break;
                }
            }

        }
        #endregion
    }
}
