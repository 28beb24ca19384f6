/*
 * Extends the publishing site map provider so that, for the current web's own area node,
 * navigation also lists draft pages and starts with the web's default page. UserLoggedIn decides
 * whether drafts appear: it needs page-customising rights, an authenticated identity and no
 * PagePreview value of "true". GetChildNodes takes the base children, then under elevated
 * privileges appends qualifying drafts and puts the home page first.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Security.Permissions;
using System.Web.Configuration;
using System.Web.SessionState;
using System.Security.Policy;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Publishing.Navigation;
using Microsoft.SharePoint.Publishing;
using PelmeTro.SPP.Common;

namespace PelmeTro.SPP.Data.Providers
{
    public class SPPSiteMapProvider : PortalSiteMapProvider
    {
        private const string PAGE_PREVIEW_QS = "PagePreview";
        private const string UNPUBLISHED_TEXT = " *";

        protected bool UserLoggedIn
        {
            get
            {
                // Any exception during the check, for example when no request context exists,
                // makes the result false, so drafts stay hidden rather than navigation failing.
                try
                {
                    string pagePreview = "false";
                    // The request indexer searches query string, form, cookies and server
                    // variables; only the exact lowercase value "true" turns preview on.
                    if (HttpContext.Current.Request[PAGE_PREVIEW_QS] != null)
                        pagePreview = HttpContext.Current.Request[PAGE_PREVIEW_QS];
                    return (CurrentWeb.DoesUserHavePermissions(SPBasePermissions.AddAndCustomizePages) && HttpContext.Current.User.Identity.IsAuthenticated && pagePreview != "true");
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// This will add all unpublished pages to the navigation.
        /// </summary>
        public override SiteMapNodeCollection GetChildNodes(SiteMapNode node)
        {
            PortalSiteMapNode currentNode = node as PortalSiteMapNode;
            SiteMapNodeCollection rootNodes = new SiteMapNodeCollection();

            try
            {
                if (currentNode != null)
                {
                    rootNodes = base.GetChildNodes(node);

                    // Only the node whose title equals the current web's title gets the extra
                    // entries; other portal nodes return just the base children.
                    if ((currentNode.Type == NodeTypes.Area) && (currentNode.Title == SPContext.Current.Web.Title))
                    {
                        // The IDs are read before elevation so that the elevated code can reopen
                        // the same site and web under the elevated identity.
                        Guid webGuid = SPContext.Current.Web.ID;
                        Guid siteGuid = SPContext.Current.Site.ID;

                        SPSecurity.RunWithElevatedPrivileges(() =>
                        {
                            using(SPSite osite = new SPSite(siteGuid))
                            {
                                SPWeb web = osite.OpenWeb(webGuid);
                                PublishingWeb pubWeb = PublishingWeb.GetPublishingWeb(web);

                                if (UserLoggedIn)
                                {
                                    foreach (SPFile file in SPContext.Current.Web.Folders["Pages"].Files)
                                    {
                                        // A file qualifies only when it is below the published
                                        // level and has no earlier versions; each such file is
                                        // appended at the end with " *" after its title.
                                        if (file.Level != SPFileLevel.Published && file.Versions.Count == 0)
                                        {
                                            PortalSiteMapNode newNode = new PortalSiteMapNode(node as PortalWebSiteMapNode, file.Name, NodeTypes.Page, file.ServerRelativeUrl, file.Title + UNPUBLISHED_TEXT, string.Empty);
                                            rootNodes.Insert(rootNodes.Count, newNode);
                                        }
                                    }
                                }

                                if (pubWeb.DefaultPage != null)
                                {
                                    PortalSiteMapNode homeNode = new PortalSiteMapNode(node as PortalWebSiteMapNode, pubWeb.DefaultPage.Name, NodeTypes.Page,
                                        string.Format("{0}", pubWeb.DefaultPage.ServerRelativeUrl), pubWeb.DefaultPage.Title, pubWeb.DefaultPage.Title);
                                    // Index 0 places the default page ahead of both the base
                                    // children and the appended drafts.
                                    rootNodes.Insert(0, homeNode);
                                }

                                web.Dispose();
                                pubWeb.Close();
                            }
                        });
                    }
                    return rootNodes;
                }
                return new SiteMapNodeCollection();
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the method then returns null instead of a collection.
                ExceptionManager.LogException(ex);
            }
            return null;
        }
    }
}
