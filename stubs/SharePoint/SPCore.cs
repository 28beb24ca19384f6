// Stands in for SharePoint (Microsoft.SharePoint): one site collection held in memory for the
// whole process (seeded from Seed.xml), its webs, property bags, users, groups and roles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Xml.Linq;
using Microsoft.SharePoint.Publishing;

namespace Microsoft.SharePoint
{
    [Flags]
    public enum SPBasePermissions : ulong
    {
        EmptyMask = 0, ViewListItems = 1, AddListItems = 2, EditListItems = 4, DeleteListItems = 8,
        ApproveItems = 0x10, OpenItems = 0x20, ViewVersions = 0x40, DeleteVersions = 0x80,
        CancelCheckout = 0x100, ManageLists = 0x200, ViewFormPages = 0x400, Open = 0x800,
        ViewPages = 0x1000, AddAndCustomizePages = 0x2000, ApplyThemeAndBorder = 0x4000,
        ApplyStyleSheets = 0x8000, ManageSubwebs = 0x10000, ManagePermissions = 0x20000,
        BrowseUserInfo = 0x40000, ManageWeb = 0x80000, EditMyUserInfo = 0x100000, FullMask = ulong.MaxValue
    }

    public enum SPFieldType { Invalid, Integer, Text, Note, DateTime, Counter, Choice, Boolean, Number, Currency, URL, Guid, User }
    public enum SPListTemplateType { InvalidType = -1, GenericList = 100, DocumentLibrary = 101, CustomGrid = 120 }
    public enum SPFileLevel : byte { Published = 1, Draft = 2, Checkout = 255 }

    public class SPException : Exception
    {
        public SPException() { }
        public SPException(string message) : base(message) { }
        public SPException(string message, Exception inner) : base(message, inner) { }
    }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();
        /// <summary>
        /// Runs the delegate at once on the caller's own identity; SharePoint runs it as the
        /// application pool account, with full control of the site.
        /// </summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode) { secureCode(); }
    }

    internal sealed class WebData
    {
        public Guid Id = Guid.NewGuid();
        public string Name = "", Title = "", Template, CustomMasterUrl, AlternateCssUrl, Theme, WelcomePage = "";
        public SPWeb.WebAnonymousState Anonymous;
        public WebData Parent;
        public readonly List<WebData> Webs = new List<WebData>();
        public readonly Dictionary<string, string> Props = new Dictionary<string, string>(SPStore.CI);
        public readonly List<ListData> Lists = new List<ListData>();
        public readonly List<SPRoleAssignment> Roles = new List<SPRoleAssignment>();
        public PageLayout[] Layouts = new PageLayout[0];
        public bool IncludePages = true, IncludeSubSites = true, InheritGlobal = true, InheritCurrent = true;
        public string ServerRelativeUrl => Parent == null ? "/" : "/" + Name;
        public ListData Pages => Lists.FirstOrDefault(l => l.Files != null && l.Title == "Pages");
    }

    internal static class SPStore
    {
        public static readonly StringComparer CI = StringComparer.OrdinalIgnoreCase;
        public static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        public static readonly object Sync = new object();
        public static readonly Dictionary<string, SPUser> Users = new Dictionary<string, SPUser>(CI);
        public static readonly List<SPGroup> Groups = new List<SPGroup>();
        public static readonly List<SPRoleDefinition> RoleDefs = new List<SPRoleDefinition>();
        public static readonly List<SPWebTemplate> Templates = new List<SPWebTemplate>();
        public static readonly List<SPContentType> ContentTypes = new List<SPContentType>();
        public static readonly List<PageLayout> Layouts = new List<PageLayout>();
        public static Guid SiteId;
        public static WebData Root;

        static SPStore()
        {
            XElement seed;
            using (Stream s = typeof(SPStore).Assembly.GetManifestResourceStream("Microsoft.SharePoint.Seed.xml")) seed = XElement.Load(s);
            Func<XElement, string, string> a = (e, n) => (string)e.Attribute(n);
            SiteId = new Guid(a(seed, "Id"));
            foreach (XElement e in seed.Elements("RoleDefinition"))
                RoleDefs.Add(new SPRoleDefinition(a(e, "Name"), (SPBasePermissions)Enum.Parse(typeof(SPBasePermissions), a(e, "Permissions"))));
            foreach (XElement e in seed.Elements("Group")) Groups.Add(new SPGroup(a(e, "Name")));
            foreach (XElement e in seed.Elements("ContentType")) ContentTypes.Add(new SPContentType(a(e, "Name"), a(e, "Id")));
            foreach (XElement e in seed.Elements("PageLayout"))
                Layouts.Add(new PageLayout(a(e, "Name"), a(e, "Title"), ContentTypes.First(c => c.Name == a(e, "ContentType"))));
            foreach (XElement e in seed.Elements("WebTemplate"))
                Templates.Add(new SPWebTemplate(a(e, "Name"), a(e, "Title"), a(e, "Custom") == "true", a(e, "Default") == "true", e.Elements("Page").ToArray()));
            XElement w = seed.Element("Web");
            Root = new WebData { Id = new Guid(a(w, "Id")), Title = a(w, "Title") };
            AddPages(Root, w.Elements("Page"));
            foreach (XElement l in w.Elements("List"))
            {
                ListData ld = ListData.Create(a(l, "Title"), a(l, "Description"), false);
                foreach (XElement f in l.Elements("Field")) ld.Fields.Add(a(f, "Name"), (SPFieldType)Enum.Parse(typeof(SPFieldType), a(f, "Type")));
                foreach (XElement i in l.Elements("Item"))
                    ld.Insert(i.Attributes().ToDictionary(x => x.Name.LocalName, x => ld.Convert(x.Name.LocalName, x.Value), CI));
                Root.Lists.Add(ld);
            }
        }

        internal static void AddPages(WebData web, IEnumerable<XElement> pages)
        {
            ListData lib = ListData.Create("Pages", "Pages of the web", true);
            web.Lists.Add(lib);
            foreach (XElement p in pages)
            {
                string name = (string)p.Attribute("Name");
                int id = lib.Insert(new Dictionary<string, object>(CI) { { "Title", (string)p.Attribute("Title") }, { "FileLeafRef", name } });
                lib.Files.Add(new SPFile(web, lib, id, name));
                if ((string)p.Attribute("Welcome") == "true") web.WelcomePage = "Pages/" + name;
            }
        }

        public static WebData FindWeb(Guid id) { lock (Sync) return id == Root.Id ? Root : Root.Webs.FirstOrDefault(w => w.Id == id); }

        public static WebData FindSubWeb(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (Sync) return Root.Webs.FirstOrDefault(w => Eq(w.Name, name));
        }

        public static string Authority
        {
            get
            {
                try { if (HttpContext.Current != null) return HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority); } catch (HttpException) { }
                return "http://localhost";
            }
        }

        // Never call out (Membership) while holding Sync: callers such as Engine hold locks of their own.
        public static SPUser UserFor(string login, bool add)
        {
            if (string.IsNullOrEmpty(login)) return null;
            SPUser u;
            lock (Sync) if (Users.TryGetValue(login, out u)) return u;
            string email = login;
            try { MembershipUser mu = Membership.GetUser(login, false); if (!string.IsNullOrEmpty(mu?.Email)) email = mu.Email; }
            catch (Exception) { }
            u = new SPUser(login, email);
            if (!add) return u;
            lock (Sync) return Users.TryGetValue(login, out SPUser old) ? old : (Users[login] = u);
        }
    }

    public class SPSite : IDisposable
    {
        private SPWeb _root;
        public SPSite(Guid id) { if (id != SPStore.SiteId) throw new FileNotFoundException("There is no site collection with id " + id); }
        /// <summary>
        /// Any non-empty URL opens the one in-memory site collection; SharePoint resolves the URL
        /// to a site collection and throws FileNotFoundException when none matches.
        /// </summary>
        public SPSite(string requestUrl) { if (string.IsNullOrEmpty(requestUrl)) throw new ArgumentNullException("requestUrl"); }
        public Guid ID => SPStore.SiteId;
        public string Url => SPStore.Authority;
        public bool AllowUnsafeUpdates { get; set; }
        public SPWeb RootWeb => _root ?? (_root = new SPWeb(SPStore.Root, this));
        public SPWebCollection AllWebs { get { lock (SPStore.Sync) return new SPWebCollection(this, null, new[] { SPStore.Root }.Concat(SPStore.Root.Webs).ToList()); } }
        public SPWeb OpenWeb(Guid id) => new SPWeb(SPStore.FindWeb(id) ?? throw new FileNotFoundException("There is no web with id " + id), this);
        /// <summary>
        /// The lcid argument is ignored and every custom template is returned; SharePoint returns
        /// only the templates for that locale.
        /// </summary>
        public SPWebTemplateCollection GetCustomWebTemplates(uint lcid) => new SPWebTemplateCollection(SPStore.Templates.Where(t => t.IsCustom));
        /// <summary>
        /// Close and Dispose do nothing here; SharePoint releases the site's unmanaged resources.
        /// </summary>
        public void Close() { }
        public void Dispose() { }
    }

    public class SPWeb : IDisposable
    {
        public enum WebAnonymousState { Disabled = 0, Enabled = 1, On = 2 }
        internal readonly WebData D;
        private SPPropertyBag _props;
        private SPUser _user;
        internal SPWeb(WebData d, SPSite site) { D = d; Site = site; }

        public Guid ID => D.Id;
        public string Name => D.Name;
        public string Title { get => D.Title; set => D.Title = value; }
        public string WebTemplate => D.Template;
        public string ServerRelativeUrl => D.ServerRelativeUrl;
        public string Url => SPStore.Authority + (D.Parent == null ? "" : D.ServerRelativeUrl);
        public string CustomMasterUrl { get => D.CustomMasterUrl; set => D.CustomMasterUrl = value; }
        public string AlternateCssUrl { get => D.AlternateCssUrl; set => D.AlternateCssUrl = value; }
        public WebAnonymousState AnonymousState { get => D.Anonymous; set => D.Anonymous = value; }
        public bool AllowUnsafeUpdates { get; set; }
        public string Theme => D.Theme;
        public SPSite Site { get; }
        public SPWebCollection Webs { get { lock (SPStore.Sync) return new SPWebCollection(Site, D, D.Webs.ToList()); } }
        public SPListCollection Lists => new SPListCollection(this);
        public SPFolderCollection Folders => new SPFolderCollection(this);
        public SPGroupCollection Groups => new SPGroupCollection();
        public SPRoleDefinitionCollection RoleDefinitions => new SPRoleDefinitionCollection();
        public SPRoleAssignmentCollection RoleAssignments => new SPRoleAssignmentCollection(D);
        public SPPropertyBag Properties => _props ?? (_props = new SPPropertyBag(D));

        public SPUser CurrentUser
        {
            get
            {
                HttpContext hc = HttpContext.Current;
                if (hc?.User?.Identity == null || !hc.User.Identity.IsAuthenticated) return null;
                string name = hc.User.Identity.Name;
                if (_user == null || _user.LoginName != name) _user = SPStore.UserFor(name, false);
                return _user;
            }
        }

        /// <summary>
        /// Any non-empty login is accepted, and a user is created for it; SharePoint throws when
        /// the login cannot be resolved to a user.
        /// </summary>
        public SPUser EnsureUser(string logonName) => SPStore.UserFor(logonName, true) ?? throw new ArgumentNullException("logonName");

        public bool DoesUserHavePermissions(SPBasePermissions permissionMask)
        {
            SPUser u = CurrentUser;
            SPBasePermissions held = 0;
            if (u == null) { if (D.Anonymous != WebAnonymousState.Disabled) held = SPBasePermissions.ViewPages | SPBasePermissions.ViewListItems | SPBasePermissions.Open | SPBasePermissions.OpenItems; }
            else if (u.IsSiteAdmin) held = SPBasePermissions.FullMask;
            else lock (SPStore.Sync)
                    foreach (SPRoleAssignment ra in D.Roles.Where(r => SPStore.Eq(r.LoginName, u.LoginName)))
                        foreach (SPRoleDefinition rd in ra.RoleDefinitionBindings) held |= rd.BasePermissions;
            return (held & permissionMask) == permissionMask;
        }

        public void ApplyTheme(string strNewTheme) { D.Theme = string.IsNullOrEmpty(strNewTheme) || SPStore.Eq(strNewTheme, "none") ? null : strNewTheme; }
        /// <summary>
        /// The lcid argument is ignored here, unlike SharePoint, which filters the templates by
        /// locale.
        /// </summary>
        public SPWebTemplateCollection GetAvailableWebTemplates(uint lcid) => new SPWebTemplateCollection(SPStore.Templates.Where(t => !t.IsCustom));
        /// <summary>
        /// Does nothing: setters on this class write to the shared store at once, while SharePoint
        /// keeps changes to a web until Update is called.
        /// </summary>
        public void Update() { }
        public void Close() { }
        public void Dispose() { }
    }

    public class SPWebCollection : IEnumerable
    {
        private readonly SPSite _site;
        private readonly WebData _parent;
        private readonly List<WebData> _webs;
        internal SPWebCollection(SPSite site, WebData parent, List<WebData> webs) { _site = site; _parent = parent; _webs = webs; }

        public int Count => _webs.Count;
        public string[] Names => _webs.Select(w => w.Name).ToArray();
        public SPWeb this[int index] => new SPWeb(_webs[index], _site);
        public SPWeb this[string name] => new SPWeb(_webs.FirstOrDefault(x => SPStore.Eq(x.Name, name)) ?? throw new ArgumentException("There is no web named \"" + name + "\"."), _site);
        public IEnumerator GetEnumerator() => _webs.Select(w => new SPWeb(w, _site)).ToList().GetEnumerator();

        public SPWeb Add(string strWebUrl) => Add(strWebUrl, strWebUrl, "", 1033, null, false, false);

        public SPWeb Add(string strWebUrl, string strTitle, string strDescription, uint nLCID, SPWebTemplate webTemplate, bool useUniquePermissions, bool bConvertIfThere)
        {
            // Only the root web may hold sub-webs here, so webs nest one level deep; SharePoint
            // allows sub-webs at any depth.
            if (_parent == null || _parent.Parent != null) throw new NotSupportedException("Only the root web holds sub-webs here.");
            string name = (strWebUrl ?? "").Trim('/');
            // The description, lcid, unique-permissions and convert flags are ignored in this
            // stub.
            if (name == "" || name.IndexOfAny("/\\?#%&:*<>|\"".ToCharArray()) >= 0) throw new ArgumentException("Invalid web name \"" + strWebUrl + "\".");
            SPWebTemplate t = webTemplate ?? SPStore.Templates.FirstOrDefault(x => x.IsDefault);
            var d = new WebData { Name = name, Title = strTitle ?? name, Parent = _parent, Template = t?.Name };
            SPStore.AddPages(d, t?.Pages ?? new XElement[0]);
            lock (SPStore.Sync)
            {
                if (_parent.Webs.Any(w => SPStore.Eq(w.Name, name))) throw new SPException("A web site named \"" + name + "\" already exists.");
                _parent.Webs.Add(d);
                _webs.Add(d);
            }
            return new SPWeb(d, _site);
        }
    }

    public class SPWebTemplate
    {
        internal readonly XElement[] Pages;
        internal readonly bool IsCustom, IsDefault;
        internal SPWebTemplate(string name, string title, bool custom, bool isDefault, XElement[] pages) { Name = name; Title = title; IsCustom = custom; IsDefault = isDefault; Pages = pages; }
        public string Name { get; }
        public string Title { get; }
    }

    public class SPWebTemplateCollection : IEnumerable
    {
        private readonly List<SPWebTemplate> _list;
        internal SPWebTemplateCollection(IEnumerable<SPWebTemplate> t) { _list = t.ToList(); }
        public int Count => _list.Count;
        public SPWebTemplate this[string name] => _list.FirstOrDefault(t => SPStore.Eq(t.Name, name)) ?? throw new ArgumentException("There is no web template named \"" + name + "\".");
        public IEnumerator GetEnumerator() => _list.GetEnumerator();
    }

    // A snapshot of the web's properties; Update() writes the keys changed since the snapshot.
    public class SPPropertyBag : StringDictionary
    {
        private readonly WebData _web;
        private readonly Dictionary<string, string> _orig;
        internal SPPropertyBag(WebData web)
        {
            _web = web;
            lock (SPStore.Sync) _orig = new Dictionary<string, string>(web.Props, SPStore.CI);
            foreach (var kv in _orig) base.Add(kv.Key, kv.Value);
        }

        public void Update()
        {
            lock (SPStore.Sync)
            {
                foreach (string k in _orig.Keys) if (!ContainsKey(k)) _web.Props.Remove(k);
                foreach (DictionaryEntry e in this)
                    if (!_orig.TryGetValue((string)e.Key, out string o) || o != (string)e.Value) _web.Props[(string)e.Key] = (string)e.Value;
                _orig.Clear();
                foreach (DictionaryEntry e in this) _orig[(string)e.Key] = (string)e.Value;
            }
        }
    }

    public class SPUser
    {
        internal SPUser(string login, string email) { LoginName = Name = login; Email = email; Notes = ""; }
        public string LoginName { get; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public bool IsSiteAdmin { get; set; }
        /// <summary>
        /// Does nothing here; a change to a user reaches the store only if this instance is the
        /// stored one, while SharePoint writes the change to the site's user list on Update.
        /// </summary>
        public void Update() { }
    }

    public class SPGroup
    {
        private readonly List<string> _logins = new List<string>();
        internal SPGroup(string name) { Name = name; }
        public string Name { get; }
        public ReadOnlyCollection<SPUser> Users { get { List<string> l; lock (SPStore.Sync) l = _logins.ToList(); return l.Select(x => SPStore.UserFor(x, true)).ToList().AsReadOnly(); } }
        public void AddUser(SPUser user) { lock (SPStore.Sync) if (!_logins.Contains(user.LoginName, SPStore.CI)) _logins.Add(user.LoginName); }
    }

    public class SPGroupCollection : IEnumerable
    {
        public SPGroup this[string name] => SPStore.Groups.FirstOrDefault(g => SPStore.Eq(g.Name, name)) ?? throw new SPException("Group cannot be found: " + name);
        public IEnumerator GetEnumerator() => SPStore.Groups.GetEnumerator();
    }

    public class SPRoleDefinition
    {
        internal SPRoleDefinition(string name, SPBasePermissions perms) { Name = name; BasePermissions = perms; }
        public string Name { get; }
        public SPBasePermissions BasePermissions { get; }
    }

    public class SPRoleDefinitionCollection : IEnumerable
    {
        public SPRoleDefinition this[string name] => SPStore.RoleDefs.FirstOrDefault(r => SPStore.Eq(r.Name, name)) ?? throw new SPException("Role definition cannot be found: " + name);
        public IEnumerator GetEnumerator() => SPStore.RoleDefs.GetEnumerator();
    }

    public class SPRoleDefinitionBindingCollection : Collection<SPRoleDefinition> { }

    public class SPRoleAssignment
    {
        /// <summary>
        /// The email, name and notes are ignored in this stub; only the login is kept.
        /// </summary>
        public SPRoleAssignment(string loginName, string email, string name, string notes) { LoginName = loginName; }
        public string LoginName { get; }
        public SPRoleDefinitionBindingCollection RoleDefinitionBindings { get; } = new SPRoleDefinitionBindingCollection();
    }

    public class SPRoleAssignmentCollection : IEnumerable
    {
        private readonly WebData _web;
        internal SPRoleAssignmentCollection(WebData web) { _web = web; }
        public int Count { get { lock (SPStore.Sync) return _web.Roles.Count; } }
        public void Add(SPRoleAssignment roleAssignment)
        {
            lock (SPStore.Sync)
            {
                SPRoleAssignment old = _web.Roles.FirstOrDefault(r => SPStore.Eq(r.LoginName, roleAssignment.LoginName));
                if (old == null) _web.Roles.Add(old = new SPRoleAssignment(roleAssignment.LoginName, null, null, null));
                foreach (SPRoleDefinition d in roleAssignment.RoleDefinitionBindings) if (!old.RoleDefinitionBindings.Contains(d)) old.RoleDefinitionBindings.Add(d);
            }
        }
        public IEnumerator GetEnumerator() { lock (SPStore.Sync) return _web.Roles.ToList().GetEnumerator(); }
    }

    public class SPContentType
    {
        internal SPContentType(string name, string id) { Name = name; Id = id; }
        public string Name { get; }
        public string Id { get; }
    }

    public class SPContentTypeCollection : IEnumerable
    {
        public SPContentType this[string name] => SPStore.ContentTypes.FirstOrDefault(c => SPStore.Eq(c.Name, name));
        public IEnumerator GetEnumerator() => SPStore.ContentTypes.GetEnumerator();
    }
}

