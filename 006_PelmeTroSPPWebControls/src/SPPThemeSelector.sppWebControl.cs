/*
 * Shows a list box of themes read from an XML file at SPThemeLocation, together with a client
 * script that mirrors the selected theme in a preview image and a description label. buildItems
 * fills the list box and a parallel _items list in the same order, so the script can look up each
 * array by the list's selectedIndex. The Theme setter can build the items early, in which case
 * CreateChildControls reuses them. ImageDisplay and DescriptionDisplay must be assigned before
 * child controls are created, because the script embeds their ClientIDs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Portal.WebControls;

namespace PelmeTro.SPP.WebControls
{
    [ToolboxData("<{0}:SPPThemeSelector runat=server></{0}:SPPThemeSelector>"), System.ComponentModel.DefaultProperty("Text")]
    public class SPPThemeSelector : BaseWebControl
    {
        private string _spThemeLocation = "";
        
        //Default Settings
        private ListBox _lbTheme;
        private List<ThemeItem> _items;
        private Image _imageDisplay;
        private Label _descLabel;

        public Label DescriptionDisplay
        {
            get { return _descLabel; }
            set { _descLabel = value; }
        }

        public Image ImageDisplay
        {
            get { return _imageDisplay; }
            set { _imageDisplay = value; }
        }

        public string Theme
        {
            // When no item is selected, SelectedItem is null and this getter throws.
            get { return _lbTheme.SelectedItem.Value; }
            set
            {
                // Building the items here lets Theme be set before CreateChildControls, which then
                // sees a non-empty list and does not build the items again.
                if (_lbTheme.Items.Count == 0)
                {
                    buildItems();
                }
                // The first item with a matching value is selected. A value with no match leaves
                // the selection unchanged, and CreateChildControls then falls back to index 0.
                for (int i = 0; i< _lbTheme.Items.Count; i++)
                {
                    if (_lbTheme.Items[i].Value == value)
                    {
                        _lbTheme.SelectedIndex = i;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Both sizes are pixels: Width = 200 sets the list box to 200px.
        /// </summary>
        public int Width { set { _lbTheme.Width = new System.Web.UI.WebControls.Unit(value, UnitType.Pixel); } }
        public int Height { set { _lbTheme.Height = new System.Web.UI.WebControls.Unit(value, UnitType.Pixel); } }
        public string SPThemeLocation { get { return _spThemeLocation; } set { _spThemeLocation = value; } }

        public SPPThemeSelector()
        {
            _lbTheme = new ListBox();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.Load += new EventHandler(SPPThemeSelector_Load);
        }

        void SPPThemeSelector_Load(object sender, EventArgs e)
        {
            EnsureChildControls();
        }

        /// <summary>
        /// Adds the list box, selects the first item when there are items and none is selected, and
        /// registers the script that the onchange attribute calls.
        /// </summary>
        protected override void CreateChildControls()
        {
            if (_lbTheme.Items.Count == 0)
            {
                buildItems();
            }
            _lbTheme.Attributes.Add("onchange", "doTheme();");
            this.Controls.Add(_lbTheme);
            if (_lbTheme.Items.Count > 0 && _lbTheme.SelectedIndex == -1)
            {
                _lbTheme.SelectedIndex = 0;
            }
            // The block is registered under this control type with the key "Script", so a page
            // with two selectors receives only the first script.
            this.Parent.Page.ClientScript.RegisterClientScriptBlock(GetType(), "Script", buildScript());

            base.CreateChildControls();
        }

        private string buildScript()
        {
            StringBuilder sb = new StringBuilder();

            StringBuilder img = new StringBuilder();
            StringBuilder desc = new StringBuilder();

            // Entry i of each array belongs to list box item i because buildItems fills both lists
            // in the same order.
            for (int i = 0; i < _items.Count; i++)
            {
                if (i != 0)
                {
                    img.Append(",");
                    desc.Append(",");
                }
                // JavaScriptStringEncode with true returns a quoted JavaScript string literal, so
                // each entry is a complete array element.
                img.Append(HttpUtility.JavaScriptStringEncode(_items[i].Image, true));
                desc.Append(HttpUtility.JavaScriptStringEncode(_items[i].Description, true));

            }

            sb.Append("\r<script type=\"text/javascript\">");
            sb.Append("\rwindow.onload = function(){doTheme();}");

            sb.Append("\rfunction doTheme()");
            sb.Append("\r{");
            sb.Append("\rvar imgArray = new Array(" + img.ToString() + ");");
            sb.Append("\rvar descArray = new Array(" + desc.ToString() + ");");
            sb.Append("\r");
            sb.Append("\rvar list = document.all ? document.all[\"" + this._lbTheme.ClientID + "\"] : document.getElementById(\"" + this._lbTheme.ClientID + "\");");
            sb.Append("\rvar img = document.all ? document.all[\"" + this._imageDisplay.ClientID + "\"] : document.getElementById(\"" + this._imageDisplay.ClientID + "\");");
            sb.Append("\rvar desc = document.all ? document.all[\"" + this._descLabel.ClientID + "\"] : document.getElementById(\"" + this._descLabel.ClientID + "\");");
            sb.Append("\r");
            // A Preview value of "images/t1.png" gives an image src of "/_layouts/images/t1.png".
            sb.Append("\rimg.src = '/_layouts/' + imgArray[list.selectedIndex];");
            sb.Append("\rdesc.innerText = descArray[list.selectedIndex];");
            sb.Append("\r}");
            sb.Append("\r</script>");
            return sb.ToString();
        }

        /// <summary>
        /// Requires SPThemeLocation to be set and uses the first SPThemes element. Each child
        /// element must contain TemplateID, DisplayName, Preview and Description; if one is
        /// missing, indexing [0] yields null and reading InnerText throws.
        /// </summary>
        private void buildItems()
        {
            if(_spThemeLocation == "")
            {
                throw new Exception("Please supply the location to the SPTheme XML file.");
            }

            _items = new List<ThemeItem>();
            XmlDocument doc = new XmlDocument();
            doc.Load(_spThemeLocation);
            XmlElement root = (XmlElement)doc.GetElementsByTagName("SPThemes")[0];
            foreach (XmlElement node in root.SelectNodes("*"))
            {
                XmlElement id = (XmlElement)node.GetElementsByTagName("TemplateID")[0];
                XmlElement name = (XmlElement)node.GetElementsByTagName("DisplayName")[0];
                XmlElement image = (XmlElement)node.GetElementsByTagName("Preview")[0];
                XmlElement desc = (XmlElement)node.GetElementsByTagName("Description")[0];

                _items.Add(new ThemeItem(id.InnerText, name.InnerText, image.InnerText, desc.InnerText));
                // The list item's text is the display name and its value is the TemplateID, which
                // is what Theme reads and matches.
                System.Web.UI.WebControls.ListItem li = new System.Web.UI.WebControls.ListItem(name.InnerText, id.InnerText);
                _lbTheme.Items.Add(li);
            }
        }
    }

    /// <summary>
    /// Holds the id, name, preview path and description of one theme, in the order of the list box
    /// items.
    /// </summary>
    internal class ThemeItem
    {
        private string _imgLocation;
        private string _name;
        private string _desc;
        private string _id;

        public string ID { get { return _id; } set { _id = value; } }
        public string Description { get { return _desc; } set { _desc = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public string Image { get { return _imgLocation; } set { _imgLocation = value; } }

        public ThemeItem()
        {
        }

        public ThemeItem(string sID, string sName, string sImg, string sDesc)
        {
            _id = sID;
            _name = sName;
            _imgLocation = sImg;
            _desc = sDesc;
        }
    }
}
