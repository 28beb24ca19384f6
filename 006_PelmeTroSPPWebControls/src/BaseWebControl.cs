/*
 * Supplies the common base for these SharePoint controls. At construction it reads the current
 * site's author e-mail from the web's property bag. It reports whether the current user may author
 * the page and exposes the form mode of the current SharePoint context. It shows errors in a label
 * that is created when first needed, after logging any exception. It also offers small
 * table-building helpers that derived controls use to lay out their children, with cell widths
 * given as percentages.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Portal.WebControls;
using PelmeTro.SPP.Common;

namespace PelmeTro.SPP.WebControls
{
    /// <summary>
    /// Summary description for BaseWebControl.
    /// </summary>
    public abstract class BaseWebControl : Microsoft.SharePoint.WebControls.SPControl, IWebControl, INamingContainer
    {
        /// <summary>
        /// Created on the first DisplayError call and reused afterwards, so repeated errors
        /// overwrite one label instead of stacking new ones.
        /// </summary>
        protected Label lblErrorDisplay;
        private string _authorEmail = string.Empty;
        private const string DISPLAY_MODE_KEY = "DisplayMode";


        /*
         * Can User Edit Page?
         */
        protected bool UserLoggedIn
        {
            get
            {
                try
                {
                    // All three conditions must hold: the user has the add-and-customize-pages
                    // permission on the current web, the request is authenticated, and the query
                    // string does not carry PagePreview=true, which the edit panel appends when it
                    // opens a preview window.
                    return (CurrentWeb.DoesUserHavePermissions(Microsoft.SharePoint.SPBasePermissions.AddAndCustomizePages)
                           && Page.User.Identity.IsAuthenticated
                           && Page.Request.QueryString["PagePreview"] != "true");

                }
                catch (Exception)
                {
                    // Any failure while checking, such as a missing context or page, is treated as
                    // not logged in.
                    return false;
                }
            }
        }

        public SPWeb CurrentWeb
        {
            get
            {
                return SPContext.Current.Web;
            }
        }


        /*
         * Get/Set the page mode
         * 
         */
        public Microsoft.SharePoint.WebControls.SPControlMode PageMode
        {
            get
            {
                try
                {
                    return SPContext.Current.FormContext.FormMode;
                }
                catch (Exception)
                {
                    // Returned when the form context cannot be read; callers comparing the mode
                    // against Display or Edit then get false for both.
                    return SPControlMode.Invalid;
                }
            }

            set
            {
                SPContext.Current.FormContext.FormMode = value;
            }
        }

        public string SiteAuthorEmailAddress
        {
            get
            {
                return _authorEmail;
            }
        }

        public BaseWebControl()
        {
            try
            {
                // A missing property leaves the address empty, and any exception during
                // construction is swallowed with the same result.
                if (SPContext.Current.Web.Properties[Constants.SITE_AUTHOR_PROPERTY] != null)
                {
                    _authorEmail = SPContext.Current.Web.Properties[Constants.SITE_AUTHOR_PROPERTY];
                }
            }
            catch (Exception)
            {
            }
        }

        public void DisplayError(string errorMessage, Exception ex)
        {
            if (ex != null)
            {
                ExceptionManager.LogException(ex);
            }

            // Builds the control's own children first, so the label is appended after them rather
            // than ahead of them.
            EnsureChildControls();

            if (lblErrorDisplay == null)
            {
                lblErrorDisplay = new Label();
                Controls.Add(lblErrorDisplay);
            }
            // The message is followed by a line break in the label text.
            lblErrorDisplay.Text = string.Format("{0}<br>", errorMessage);
            lblErrorDisplay.CssClass = Constants.ERROR_CSS_CLASS;
            lblErrorDisplay.Visible = true;
        }

        public void DisplayError(string errorMessage)
        {
            DisplayError(errorMessage, null);
        }

        /*       ###################################################################
         * -->   Layout and Content Markup functions!
         * 
         */
        protected TableRow CreateRow()
        {
            return new TableRow();
        }

        protected TableCell CreateCell(int width, HorizontalAlign align, int colspan)
        {
            TableCell cell = new TableCell();
            cell.HorizontalAlign = align;
            cell.ColumnSpan = colspan;
            // Width is a percentage of the table, so 50 gives a cell half as wide as the table.
            cell.Width = new Unit(width, UnitType.Percentage);
            return cell;
        }

        protected TableCell CreateCell(int width, HorizontalAlign align, int colspan, int rowspan)
        {
            TableCell cell = new TableCell();
            cell.HorizontalAlign = align;
            cell.ColumnSpan = colspan;
            cell.RowSpan = rowspan;
            cell.Width = new Unit(width, UnitType.Percentage);
            return cell;
        }

        protected TableCell CreateCell()
        {
            return new TableCell();
        }
    }
}
