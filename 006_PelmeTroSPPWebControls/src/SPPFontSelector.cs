/*
 * Offers a drop-down of font style sheets, listing the .css files in a folder whose path
 * FontLocation gives relative to the site and which is mapped to a server path. The list is filled
 * once, either in CreateChildControls or earlier when Font is set. Font reads or selects an entry
 * by its value, which is the style sheet's path.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;

namespace PelmeTro.SPP.WebControls
{
    /// <summary>
    /// Summary description for FontSelector.
    /// </summary>
    [DefaultProperty("Text"),
     ToolboxData("<{0}:SPPFontSelector runat=server></{0}:SPPFontSelector>")]
    public class SPPFontSelector : BaseWebControl
    {
        /// <summary>
        /// Font Selector Control for Heading
        /// </summary>
        private DropDownList _ddFont;
        /// <summary>
        /// Path Where Font Map Files Are Located
        /// NOTE RUNTIME.
        /// MAPPPING RELATIVE TO SITECOLLECTION ROOT
        /// USING FULL UNC PATH WILL FAIL!
        /// </summary>
        private string _fontLocation = "";
        /// <summary>
        /// Must be set before the list is built, since an empty value makes building throw.
        /// </summary>
        public string FontLocation
        {
            get { return _fontLocation; }
            set { _fontLocation = value; }
        }
        public string Font
        {
            get
            {
                return _ddFont.SelectedValue;
            }
            set
            {
                // Builds the list on demand, so a Font assigned before CreateChildControls can
                // still be matched; a value not in the list leaves the current selection
                // unchanged.
                if (_ddFont.Items.Count == 0)
                {
                    buildItems();
                }
                for (int i = 0; i < _ddFont.Items.Count; i++)
                {
                    if (_ddFont.Items[i].Value == value)
                    {
                        _ddFont.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SPPFontSelector()
        {
            this._ddFont = new DropDownList();
        }

        /// <summary>
        /// When the folder holds no .css files the list stays empty, so each later call scans the
        /// folder again.
        /// </summary>
        protected override void CreateChildControls()
        {                     
            // Check if the FormatItems Collection is empty
            if (_ddFont.Items.Count == 0)
            {
                buildItems();
            }
            Controls.Add(_ddFont);
        }

        private void buildItems()
        {                     
            if (_fontLocation == "")
            {
                throw new Exception("Please supply the FontLocation Property.");
            }
            if (!_fontLocation.EndsWith("/"))
            {
                // A trailing slash is added to the stored location, so item values join folder and
                // file name with exactly one slash.
                _fontLocation += "/";
            }
            // Entries appear in the order Directory.GetFiles returns, which is not guaranteed to
            // be sorted.
            string[] fontMaps = Directory.GetFiles(System.Web.HttpContext.Current.Server.MapPath(_fontLocation), "*.css");
            FileInfo fi;
            ListItem li;

            foreach (string fontSpec in fontMaps)
            {
                fi = new FileInfo(fontSpec);
                li = new ListItem();

                // The display name drops the extension and turns underscores into spaces, while
                // the value keeps the full path: for location /fonts and file Times_New_Roman.css
                // the item reads Times New Roman with value /fonts/Times_New_Roman.css.
                li.Text = fi.Name.Substring(0, fi.Name.LastIndexOf(".")).Replace("_", " ");
                li.Value = _fontLocation + fi.Name;
                _ddFont.Items.Add(li);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The Load handler makes sure the drop-down is built and added even when nothing else
            // requests the child controls.
            this.Load += new System.EventHandler(this.SPPFontSelector_Load);
        }
        private void SPPFontSelector_Load(object sender, System.EventArgs e)
        {
            EnsureChildControls();
        }
    }
}
