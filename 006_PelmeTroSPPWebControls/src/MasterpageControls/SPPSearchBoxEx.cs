/*
 * Restricts the standard search box to the current site by adding a site: term, built from the
 * current web's URL, before the base control builds its children.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Portal.WebControls;

namespace PelmeTro.SPP.WebControls.MasterpageControls
{
    /// <summary>
    /// Summary description for SPPSearchBox.
    /// </summary>
    /// <remarks>Provides a search text box that is scoped to the current site</remarks>
    public class SPPSearchBoxEx : SearchBoxEx
    {
        private const string SITE_FIELD_NAME = "site";
        private const string CONTENT_TYPE_FIELD_NAME = "contenttype";
        private const string PAGE_CONTENT_TYPE_NAME = "page";

        protected override void CreateChildControls()
        {
            string srchTerm = string.Empty;

            // The term starts with a space, so the result is " site:" followed by the
            // URL-path-encoded address of the current web.
            AppendSearchTerm(ref srchTerm, SITE_FIELD_NAME, Page.Server.UrlPathEncode(
                                            SPContext.Current.Web.Url));

            // Both properties are set before base.CreateChildControls, so the base control builds
            // with them in place.
            AppendToQuery = false;
            AppQueryTerms = srchTerm;
            base.CreateChildControls();
        }

        private void AppendSearchTerm(ref string term, string key, string value)
        {
            term += " " + key + ":" + value;
        }
    }
}
