using System;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Utilities;
using PelmeTro.SPP.SharePoint.Integration;
using Microsoft.SharePoint;


namespace PelmeTro.SPP.CustomPages.Settings
{

    #region Code

    /// <summary>
    /// Class Implmentation of Checkout.aspx page
    /// </summary>
    public partial class Checkout : System.Web.UI.Page
    {
        private const string EDIT_MODE_QUERY_STRING = "ControlMode=Edit&DisplayMode=Design";
        
        #region protected routines

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {

            //Insert logic to redirect to document (checkout)
            # region LibraryManagement
            try
            {
                string redirectUrl = String.Empty;
                string currentQueryString = String.Empty;
                string fileName = String.Empty;
                string source = String.Empty;
                fileName = Page.Request["Name"];
                source = Page.Request["Source"];
                bool publish = string.Equals(Page.Request["Publish"], "true", StringComparison.OrdinalIgnoreCase);

                if (fileName != String.Empty && source != String.Empty && (Request.UrlReferrer == null || Request.UrlReferrer.Host == Request.Url.Host))
                {
                    //get SPFile Reference to switch page to edit mode - all preliminary operations need to be done so that Page Editor is enabled when you open the page (checkout, publish, etc.)
                    SPFile currentPageFile = SPContext.Current.Web.Folders["Pages"].Files[fileName];

                    //checkout page
                    CheckOutPage(currentPageFile);

                    //get correct redirect URL
                    redirectUrl = getRedirectUrl(currentPageFile, publish);
                    Response.Redirect(redirectUrl, false);
                }
                else
                {
                    //redirect to site root
                    Response.Redirect(SPContext.Current.Web.Url);
                }

            }
            catch (Exception ex) //this is just placeholder for pages that cannot be checked out (or any other exceptions), application will just send back to root of web
            {
                Response.Redirect(SPContext.Current.Web.Url);
                

            }
            #endregion


        }
        #endregion



        #region private routines

        /// <summary>
        /// Method to checkout page, also checks whether AllowUnsafeUpdates is already set thus making smart decision on whether to turn it on
        /// </summary>
        /// <param name="file"></param>
        private void CheckOutPage(SPFile file)
        {
            //Turn on Web.AllowUnsafeUpdates to save page changes. Prevents method call failed error
            SPWeb currentWeb = SPContext.Current.Web;
            {
                if (currentWeb != null)
                {
                    if (!currentWeb.AllowUnsafeUpdates)
                        currentWeb.AllowUnsafeUpdates = true;

                    //checkout page document
                    CheckOutFile(file);
                }

            }
        }

        /// <summary>
        /// Method to check out a page. If the page is already checked out it is checked in first, then it is published and checked out again
        /// </summary>
        /// <param name="file"></param>
        private void CheckOutFile(SPFile file)
        {
            if (IsFileCheckedOut(file)) //If page is checked out as opposed to checking to see if page was ever checked out
            {
                file.CheckIn(string.Empty); //Check-in page if it was checked out. Then, check it back out if for any reason it was checked out before as opposed to checked in when performing other operations
            }
            //Make sure that the page is really in "Published" state instead of "Pending" which is occuring when switching managed path
            if (!file.Item.ParentList.EnableMinorVersions)
            {
                file.Item.ParentList.EnableMinorVersions = true;
                file.Item.ParentList.Update();
            }

            file.Publish(string.Empty);
            file.CheckOut(); //Check-out page and make it editable
            file.Update(); //Apply the changes

        }

        /// <summary>
        /// Determines whether [is page checked out] [the specified file].
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>
        /// 	<c>true</c> if [is page checked out] [the specified file]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsFileCheckedOut(SPFile file)
        {
            return file.CheckedOutBy != null;
        }

        private String getRedirectUrl(SPFile file, Boolean publish)
        {
            return file.ServerRelativeUrl + "?" + (publish ? EDIT_MODE_QUERY_STRING : string.Empty);
        }

        #endregion



}

   
 
    #endregion

    
}
