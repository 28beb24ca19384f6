/*
 * Declares a control that attaches an empty Load handler in OnInit and builds a small Hashtable of
 * page names in its constructor. A private helper checks in the current page file if it is checked
 * out, sets the list's minor-versions flag when it is off, and publishes the file.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;
using System.Collections;

namespace PelmeTro.SPP.WebControls
{
    public sealed class SPPInitPageProperties : BaseWebControl
    {
        private const string REDIRECT_URL = "Custom/Checkout.aspx";

        Hashtable htCheckoutExclusions;

        #region Constructors

        public SPPInitPageProperties()
        {
            htCheckoutExclusions = new Hashtable();
            htCheckoutExclusions.Add(new Guid(), "osssearchresults.aspx");
        }

        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(SPPInitPageProperties_Load);

            base.OnInit(e);
        }
        #endregion

        #region Events 

        private void SPPInitPageProperties_Load(object sender, EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// A file counts as checked out when CheckedOutBy is not null.
        /// </summary>
        private bool IsFileCheckedOut(SPFile file)
        {
            return file.CheckedOutBy != null;
        }

        /// <summary>
        /// The file is checked in first because Publish is called after the check-in. The
        /// minor-versions flag is changed on the list object here without a call to Update.
        /// </summary>
        private void PublishInitialPage()
        {
            if (IsFileCheckedOut(SPContext.Current.File))
            {
                SPContext.Current.File.CheckIn(string.Empty);
            }
            if (!SPContext.Current.List.EnableMinorVersions)
            {
                SPContext.Current.List.EnableMinorVersions = true;
            }
            SPContext.Current.File.Publish(string.Empty);
        }
    }
}
