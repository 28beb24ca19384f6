// Stands in for SharePoint Server publishing (Microsoft.SharePoint.Publishing and its .Navigation,
// .Fields, .WebControls and .WebControls.EditingMenuActions namespaces) and the portal search box.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Publishing.Fields;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint.Publishing
{
    public class PageLayout
    {
        internal PageLayout(string name, string title, SPContentType ct) { Name = name; Title = title; AssociatedContentType = ct; }
        public string Name { get; }
        public string Title { get; }
        public SPContentType AssociatedContentType { get; }
    }

    public class PageLayoutCollection : ReadOnlyCollection<PageLayout>
    {
        internal PageLayoutCollection(IList<PageLayout> l) : base(l) { }
        public PageLayout[] ToArray() => this.ToList().ToArray();
    }

    public class PublishingSite
    {
        public PublishingSite(SPSite site) { if (site == null) throw new ArgumentNullException("site"); }
        public SPContentTypeCollection ContentTypes => new SPContentTypeCollection();
        /// <summary>
        /// excludeObsolete is ignored and every stored layout is returned; SharePoint leaves out
        /// obsolete layouts when it is true.
        /// </summary>
        public PageLayoutCollection GetPageLayouts(bool excludeObsolete) => new PageLayoutCollection(SPStore.Layouts.ToList());
    }

    public class PublishingWeb
    {
        private PublishingWeb(SPWeb web) { Web = web; }
        public static PublishingWeb GetPublishingWeb(SPWeb web) => new PublishingWeb(web ?? throw new ArgumentNullException("web"));
        public SPWeb Web { get; }
        public string Url => Web.Url;
        public SPFile DefaultPage
        {
            get
            {
                string name = Web.D.WelcomePage.Substring(Web.D.WelcomePage.IndexOf('/') + 1);
                lock (SPStore.Sync) return Web.D.Pages?.Files.FirstOrDefault(f => SPStore.Eq(f.Name, name));
            }
        }
        public bool IncludePagesInNavigation { get => Web.D.IncludePages; set => Web.D.IncludePages = value; }
        public bool IncludeSubSitesInNavigation { get => Web.D.IncludeSubSites; set => Web.D.IncludeSubSites = value; }
        public bool InheritGlobalNavigation { get => Web.D.InheritGlobal; set => Web.D.InheritGlobal = value; }
        public bool InheritCurrentNavigation { get => Web.D.InheritCurrent; set => Web.D.InheritCurrent = value; }
        /// <summary>
        /// resetAllSubsitesToInherit is ignored here; in SharePoint, true makes the sub-sites
        /// inherit this list.
        /// </summary>
        public void SetAvailablePageLayouts(PageLayout[] pageLayouts, bool resetAllSubsitesToInherit) { Web.D.Layouts = pageLayouts?.ToArray() ?? new PageLayout[0]; }
        /// <summary>
        /// Does nothing, because the setters above write to the web's data at once; SharePoint
        /// keeps navigation and layout changes only once Update is called.
        /// </summary>
        public void Update() { }
        public void Close() { }
    }

    public class PublishingPage
    {
        private readonly SPFile _file;
        private PublishingPage(SPListItem item, SPFile file) { ListItem = item; _file = file; }
        public static PublishingPage GetPublishingPage(SPListItem item) =>
            new PublishingPage(item, (item ?? throw new ArgumentNullException("item")).File ?? throw new ArgumentException("The list item is not a page of a Pages library."));
        public SPListItem ListItem { get; }
        public string Name => _file.Name;
        public Uri Uri => new Uri(SPStore.Authority + _file.ServerRelativeUrl);
        public PublishingWeb PublishingWeb => PublishingWeb.GetPublishingWeb(ListItem.Web);
        public void Update() { ListItem.Update(); }
    }
}

namespace Microsoft.SharePoint.Publishing.Navigation
{
    [Flags]
    public enum NodeTypes { None = 0, Area = 1, Page = 2, Heading = 4, AuthoredLink = 8 }

    public class PortalSiteMapNode : SiteMapNode
    {
        public PortalSiteMapNode(PortalWebSiteMapNode webNode, string key, NodeTypes type, string url, string title, string description)
            : base((webNode ?? throw new ArgumentNullException("webNode")).Provider, key, url, title, description) { Type = type; WebNode = webNode; }
        internal PortalSiteMapNode(SiteMapProvider provider, string key, string url, string title) : base(provider, key, url, title, "") { Type = NodeTypes.Area; }
        public NodeTypes Type { get; }
        public PortalWebSiteMapNode WebNode { get; }
    }

    public class PortalWebSiteMapNode : PortalSiteMapNode
    {
        internal PortalWebSiteMapNode(SiteMapProvider provider, SPWeb web, string url) : base(provider, web.ServerRelativeUrl, url, web.Title) { Web = web; }
        public SPWeb Web { get; }
    }

    // Root node: the current web (its url is the welcome page); children: its published pages but the welcome page.
    public class PortalSiteMapProvider : SiteMapProvider
    {
        public SPWeb CurrentWeb => SPContext.Current?.Web;

        protected override SiteMapNode GetRootNodeCore()
        {
            SPWeb web = CurrentWeb;
            if (web == null) return null;
            string key = "Microsoft.SharePoint.Publishing.Navigation:" + Name;
            if (HttpContext.Current.Items[key] is PortalWebSiteMapNode n) return n;
            SPFile welcome = Publishing.PublishingWeb.GetPublishingWeb(web).DefaultPage;
            return (SiteMapNode)(HttpContext.Current.Items[key] = new PortalWebSiteMapNode(this, web, welcome?.ServerRelativeUrl ?? web.ServerRelativeUrl));
        }

        public override SiteMapNodeCollection GetChildNodes(SiteMapNode node)
        {
            var nodes = new SiteMapNodeCollection();
            if (!(node is PortalWebSiteMapNode webNode)) return nodes;
            var pub = Publishing.PublishingWeb.GetPublishingWeb(webNode.Web);
            ListData lib;
            lock (SPStore.Sync) lib = webNode.Web.D.Pages;
            if (lib == null || !pub.IncludePagesInNavigation) return nodes;
            SPFile welcome = pub.DefaultPage;
            foreach (SPFile f in new SPFileCollection(lib))
                if (f.Versions.Count > 0 && f != welcome) nodes.Add(new PortalSiteMapNode(webNode, f.Name, NodeTypes.Page, f.ServerRelativeUrl, f.Title ?? f.Name, ""));
            return nodes;
        }

        public override SiteMapNode GetParentNode(SiteMapNode node) => (node as PortalSiteMapNode)?.WebNode;

        public override SiteMapNode FindSiteMapNode(string rawUrl)
        {
            SiteMapNode root = RootNode;
            if (root == null || rawUrl == null) return null;
            string path = rawUrl.Split('?')[0];
            if (path.StartsWith("~")) path = VirtualPathUtility.ToAbsolute(path);
            if (SPStore.Eq(path, root.Url) || SPStore.Eq(path.TrimEnd('/'), root.Key.TrimEnd('/'))) return root;
            return GetChildNodes(root).Cast<SiteMapNode>().FirstOrDefault(n => SPStore.Eq(path, n.Url));
        }
    }
}

namespace Microsoft.SharePoint.Publishing.Fields
{
    // Image markup in, image markup out: only plain image attributes survive, and no script url.
    public class ImageFieldValue
    {
        private static readonly string[] Allowed = { "src", "alt", "title", "width", "height", "border", "hspace", "vspace", "align", "style", "class" };
        private readonly Dictionary<string, string> _attrs = new Dictionary<string, string>(SPStore.CI);

        public ImageFieldValue() { }
        public ImageFieldValue(string imageMarkup)
        {
            string m = (imageMarkup ?? "").Trim();
            if (!m.StartsWith("<")) { ImageUrl = m; return; }
            Match img = Regex.Match(m, @"<img\b([^>]*)>", RegexOptions.IgnoreCase);
            if (!img.Success) throw new ArgumentException("The value is not image markup: " + imageMarkup);
            foreach (Match a in Regex.Matches(img.Groups[1].Value, @"([A-Za-z][\w-]*)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>""']+))"))
                if (Allowed.Contains(a.Groups[1].Value.ToLowerInvariant())) Set(a.Groups[1].Value.ToLowerInvariant(), HttpUtility.HtmlDecode(a.Groups[2].Value + a.Groups[3].Value + a.Groups[4].Value));
            ImageUrl = Get("src");
        }

        private string Get(string n) => _attrs.TryGetValue(n, out string v) ? v : "";
        private void Set(string n, string v) { if (string.IsNullOrEmpty(v)) _attrs.Remove(n); else _attrs[n] = v; }
        public string ImageUrl { get => Get("src"); set => Set("src", Regex.IsMatch(value ?? "", @"^\s*(javascript|vbscript|data):", RegexOptions.IgnoreCase) ? "" : value?.Trim()); }
        public string AlternateText { get => Get("alt"); set => Set("alt", value); }

        public override string ToString() => ImageUrl == "" ? "" :
            "<img" + string.Concat(Allowed.Where(_attrs.ContainsKey).Select(n => " " + n + "=\"" + HttpUtility.HtmlAttributeEncode(_attrs[n]) + "\"")) + " />";
    }
}

namespace Microsoft.SharePoint.Publishing.WebControls
{
    [Flags]
    public enum AuthoringStates : long
    {
        EmptyMask = 0, IsDocLibListItemTrue = 1, IsPublishingPageTrue = 2, IsCheckedOutToCurrentUserTrue = 4,
        IsCheckedOutToOtherUserTrue = 8, IsCheckedOutFalse = 0x10, InEditModeTrue = 0x20, InEditModeFalse = 0x40,
        IsPublishedTrue = 0x80, IsPublishedFalse = 0x100, UserHasCrossSitePublishingPermissions = 0x400
    }

    public class ConsoleNode
    {
        public ConsoleNode() { }
        public ConsoleNode(ConsoleNode parentNode) { ParentNode = parentNode; }
        public ConsoleNode ParentNode { get; }
        public ConsoleAction Action { get; set; }
        public List<ConsoleNode> ChildConsoleNodes { get; } = new List<ConsoleNode>();
    }

    public class ConsoleError
    {
        public ConsoleError(string message, ConsoleNode errorNode) { Message = message; ErrorNode = errorNode; }
        public string Message { get; }
        public ConsoleNode ErrorNode { get; }
    }

    // Renders <a href="NavigateUrl">DisplayText</a> for a user who holds UserRights, and any error it was shown.
    public class ConsoleAction : WebControl, IPostBackEventHandler
    {
        private string _error;
        public ConsoleAction() : base(HtmlTextWriterTag.Span) { }
        public virtual string DisplayText { get; set; } = "";
        public virtual string NavigateUrl => Page == null ? "#" : Page.ClientScript.GetPostBackClientHyperlink(this, "");
        public virtual SPBasePermissions UserRights => SPBasePermissions.EmptyMask;
        public virtual AuthoringStates RequiredStates => AuthoringStates.EmptyMask;
        public virtual void RaisePostBackEvent(string eventArgument) { }
        public void ShowError(Exception exception, ConsoleError error) { _error = error?.Message ?? exception?.Message; }

        /// <summary>
        /// Only UserRights is checked here and RequiredStates never is, whereas SharePoint's
        /// console shows an action only in the authoring states it requires.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter w)
        {
            if (SPContext.Current == null || SPContext.Current.Web.DoesUserHavePermissions(UserRights))
            {
                w.AddAttribute(HtmlTextWriterAttribute.Href, NavigateUrl);
                w.RenderBeginTag(HtmlTextWriterTag.A);
                w.WriteEncodedText(DisplayText ?? "");
                w.RenderEndTag();
            }
            if (string.IsNullOrEmpty(_error)) return;
            w.AddAttribute(HtmlTextWriterAttribute.Class, "ms-error");
            w.RenderBeginTag(HtmlTextWriterTag.Span);
            w.WriteEncodedText(_error);
            w.RenderEndTag();
        }
    }

    // An input for an image url (with a preview); the value is kept in view state and taken from the post.
    public class RichImageSelector : WebControl, IPostBackDataHandler
    {
        public RichImageSelector() : base(HtmlTextWriterTag.Span) { }
        public ImageFieldValue Value { get => new ImageFieldValue((string)ViewState["Value"]); set => ViewState["Value"] = value?.ToString() ?? ""; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            ImageFieldValue v = Value;
            if (v.ImageUrl != "")
            {
                w.AddAttribute(HtmlTextWriterAttribute.Src, v.ImageUrl);
                w.AddAttribute(HtmlTextWriterAttribute.Alt, v.AlternateText);
                if (!Width.IsEmpty) w.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString());
                if (!Height.IsEmpty) w.AddStyleAttribute(HtmlTextWriterStyle.Height, Height.ToString());
                w.RenderBeginTag(HtmlTextWriterTag.Img);
                w.RenderEndTag();
            }
            w.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            w.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_url");
            w.AddAttribute(HtmlTextWriterAttribute.Value, v.ImageUrl);
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string url = postCollection[postDataKey];
            ImageFieldValue v = Value;
            if (url == null || url.Trim() == v.ImageUrl) return false;
            v.ImageUrl = url;
            Value = v;
            return true;
        }

        public void RaisePostDataChangedEvent() { }
    }
}

namespace Microsoft.SharePoint.Publishing.WebControls.EditingMenuActions
{
    public class ExitWithoutSavingAction : ConsoleAction
    {
        public ExitWithoutSavingAction() { DisplayText = "Exit without saving"; }
        public override SPBasePermissions UserRights => SPBasePermissions.EditListItems;
        public override AuthoringStates RequiredStates => AuthoringStates.IsCheckedOutToCurrentUserTrue;

        public override void RaisePostBackEvent(string eventArgument)
        {
            SPContext c = SPContext.Current;
            if (c?.File?.CheckedOutBy != null) c.File.UndoCheckOut();
            SPUtility.Redirect(c?.ListItemServerRelativeUrl ?? c?.Web.ServerRelativeUrl ?? "/", SPRedirectFlags.Default, Context);
        }
    }
}

namespace Microsoft.SharePoint.Portal.WebControls
{
    // A box and a button that go to <web>/_layouts/OSSSearchResults.aspx?k=<words> <AppQueryTerms>;
    // with AppendToQuery the words refine the query already on the page.
    public class SearchBoxEx : CompositeControl
    {
        private TextBox _box;
        public string AppQueryTerms { get; set; } = "";
        public bool AppendToQuery { get; set; }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            _box = new TextBox { ID = "SearchString" };
            var go = new Button { ID = "Go", Text = "Search", CausesValidation = false };
            go.Click += OnGo;
            if (Page != null && !Page.IsPostBack) _box.Text = Words(Page.Request.QueryString["k"]);
            Controls.Add(_box);
            Controls.Add(go);
        }

        private string Words(string k)
        {
            k = (k ?? "").Trim();
            string t = (AppQueryTerms ?? "").Trim();
            return (t != "" && k.EndsWith(t) ? k.Substring(0, k.Length - t.Length) : k).Trim();
        }

        private void OnGo(object sender, EventArgs e)
        {
            string words = _box.Text.Trim();
            if (AppendToQuery) words = (Words(Page.Request.QueryString["k"]) + " " + words).Trim();
            string k = (words + " " + (AppQueryTerms ?? "").Trim()).Trim();
            Page.Response.Redirect((SPContext.Current?.Web.Url ?? "") + "/_layouts/OSSSearchResults.aspx?k=" + HttpUtility.UrlEncode(k), false);
        }
    }
}
