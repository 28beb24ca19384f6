/*
 * Presents an image button and a link button side by side in a one-row table and raises a single
 * Click event when either is clicked. Both inner buttons are created in the constructor, so the
 * public properties can forward to them before any child controls exist. The table itself is
 * assembled in CreateChildControls, which the Load handler forces to run.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Portal.WebControls;

namespace PelmeTro.SPP.WebControls
{
    /// <summary>
    /// Summary description for SPPButton.
    /// </summary>
    /// <remarks>This button comprises a combination text and image hyperlink buttons that both fire the same Click event.</remarks>
    public class SPPButton : BaseWebControl
    {
        public event EventHandler Click;
        private ImageButton _img;
        private LinkButton _lnk;

        /*
         * Control Properties
         * 
         */
        public bool Enabled
        {
            // Reports enabled only when both inner buttons are enabled; setting it assigns the
            // same value to both.
            get { return _img.Enabled && _lnk.Enabled; }
            set { _img.Enabled = _lnk.Enabled = value; }
        }
        public string ImageURL
        {
            get { return _img.ImageUrl; }
            set { _img.ImageUrl = value; }
        }
        public string Text
        {
            get { return _lnk.Text; }
            set { _lnk.Text = value; }
        }
        public string CssClass
        {
            // CssClass applies only to the link, not to the image button.
            get { return _lnk.CssClass; }
            set { _lnk.CssClass = value; }
        }
        /// <summary>
        /// Kept in a field and copied to the table only in CreateChildControls, so a change made
        /// after the children are built does not reach the rendered table.
        /// </summary>
        private string _toolTip = string.Empty;
        public string ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; }
        }

        /*
         * SPPButton Constructor
         * Inicialization
         */
        public SPPButton()
            : base()
        {
            _img = new ImageButton();
            _lnk = new LinkButton();

            _img.Click += new ImageClickEventHandler(OnImageClicked);
            _lnk.Click += new EventHandler(OnLinkClicked);
        }

        /*
         * EVENTS
         */

        protected override void OnInit(EventArgs e)
        {
            Load += new System.EventHandler(SPPButton_Load);
            base.OnInit(e);
        }
        protected void SPPButton_Load(object sender, System.EventArgs e)
        {
            EnsureChildControls();
        }
        protected override void CreateChildControls()
        {
            Table t = new Table();
            TableRow tr = CreateRow();
            TableCell tdImage = CreateCell(50, HorizontalAlign.Center, 1);
            TableCell tdLink = CreateCell(50, HorizontalAlign.Center, 1);

            t.ToolTip = _toolTip;



            tdImage.VerticalAlign = VerticalAlign.Middle;
            // Replaces the centered alignment passed to CreateCell, so the image sits at the right
            // of its cell and the link at the left of its cell, meeting in the middle of the row.
            tdImage.HorizontalAlign = HorizontalAlign.Right;
            tdImage.Controls.Add(_img);

            tdLink.VerticalAlign = VerticalAlign.Middle;
            tdLink.HorizontalAlign = HorizontalAlign.Left;
            tdLink.Controls.Add(_lnk);

            tr.Cells.Add(tdImage);
            tr.Cells.Add(tdLink);

            t.Rows.Add(tr);

            Controls.Add(t);

            base.CreateChildControls();
        }
        protected void OnImageClicked(object sender, ImageClickEventArgs e)
        {
            // Both handlers raise Click with this control as sender and empty arguments, so the
            // image click coordinates are not passed on.
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
        protected void OnLinkClicked(object sender, EventArgs e)
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }
}
