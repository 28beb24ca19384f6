// Stands in for SharePoint (Microsoft.SharePoint): lists with typed fields, list items, CAML
// queries (Eq), folders and the Pages library's files (check-out, check-in, publish, for editors only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    internal sealed class ListData
    {
        public Guid Id = Guid.NewGuid();
        public string Title, Description;
        public bool EnableMinorVersions;
        public readonly Dictionary<string, SPFieldType> Fields = new Dictionary<string, SPFieldType>(SPStore.CI);
        public readonly List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
        public List<SPFile> Files;
        private int _nextId = 1;

        public static ListData Create(string title, string description, bool library)
        {
            var l = new ListData { Title = title, Description = description ?? "" };
            l.Fields.Add("ID", SPFieldType.Counter);
            l.Fields.Add("Title", SPFieldType.Text);
            if (library) { l.Files = new List<SPFile>(); l.Fields.Add("FileLeafRef", SPFieldType.Text); l.EnableMinorVersions = true; }
            return l;
        }

        public int Insert(Dictionary<string, object> row) { lock (SPStore.Sync) { int id = _nextId++; row["ID"] = id; Rows.Add(row); return id; } }
        public Dictionary<string, object> Row(int id) => Rows.FirstOrDefault(r => (int)r["ID"] == id);

        // Stores a value the way the field's type keeps it: "" is null, "True"/"False" are bool, and so on.
        public object Convert(string field, object value)
        {
            if (!Fields.TryGetValue(field, out SPFieldType t)) throw new ArgumentException("Value does not fall within the expected range: no field \"" + field + "\" in list \"" + Title + "\".");
            if (value == null || value as string == "") return null;
            string s = value as string;
            IFormatProvider ci = CultureInfo.InvariantCulture;
            switch (t)
            {
                case SPFieldType.Boolean:
                    if (value is bool) return value;
                    if (s == "1" || SPStore.Eq(s, "true")) return true;
                    if (s == "0" || SPStore.Eq(s, "false")) return false;
                    throw new ArgumentException("Invalid value for Boolean field \"" + field + "\": " + value);
                case SPFieldType.Integer:
                case SPFieldType.Counter: return System.Convert.ToInt32(value, ci);
                case SPFieldType.Number:
                case SPFieldType.Currency: return System.Convert.ToDouble(value, ci);
                case SPFieldType.DateTime: return System.Convert.ToDateTime(value, ci);
                case SPFieldType.Guid: return value is Guid ? value : new Guid(s ?? value.ToString());
                default: return s ?? System.Convert.ToString(value, ci);
            }
        }

        public static string Text(object v) => v is bool b ? (b ? "True" : "False") : System.Convert.ToString(v, CultureInfo.InvariantCulture);
    }

    public class SPList
    {
        internal readonly ListData D;
        internal SPList(ListData d, SPWeb web) { D = d; ParentWeb = web; }
        public Guid ID => D.Id;
        public string Title => D.Title;
        public string Description => D.Description;
        public SPWeb ParentWeb { get; }
        public bool AllowDeletion { get; set; } = true;
        public bool EnableMinorVersions { get => D.EnableMinorVersions; set => D.EnableMinorVersions = value; }
        public SPFieldCollection Fields => new SPFieldCollection(D);
        public SPListItemCollection Items => GetItems(new SPQuery());
        /// <summary>
        /// Does nothing: Title and Description cannot be changed here, and EnableMinorVersions is
        /// written to the store at once; SharePoint keeps list changes until Update.
        /// </summary>
        public void Update() { }

        // The one query the Engine writes: <Where><Eq><FieldRef Name=".."/><Value>..</Value></Eq></Where>; text is compared ignoring case, as SharePoint does.
        public SPListItemCollection GetItems(SPQuery query)
        {
            // Only a Where holding a single Eq is understood, and any other CAML element throws;
            // SharePoint evaluates full CAML, including And, Or, comparisons and ordering.
            XElement eq = string.IsNullOrWhiteSpace(query?.Query) ? null : XElement.Parse("<Query>" + query.Query + "</Query>").Element("Where").Elements().Single();
            if (eq != null && eq.Name.LocalName != "Eq") throw new SPException("Unsupported CAML element <" + eq.Name.LocalName + ">.");
            lock (SPStore.Sync)
                return new SPListItemCollection(this, D.Rows.Where(r => eq == null || Match(eq, r))
                    .Select(r => new SPListItem(this, new Dictionary<string, object>(r, SPStore.CI))).ToList());
        }

        private bool Match(XElement eq, Dictionary<string, object> row)
        {
            string field = (string)eq.Element("FieldRef")?.Attribute("Name");
            if (field == null || !D.Fields.ContainsKey(field)) throw new SPException("One or more field types are not installed properly: \"" + field + "\".");
            return row.TryGetValue(field, out object v) && v != null && SPStore.Eq(ListData.Text(v), (string)eq.Element("Value"));
        }
    }

    public class SPListCollection : IEnumerable
    {
        private readonly SPWeb _web;
        internal SPListCollection(SPWeb web) { _web = web; }
        private SPList Find(Func<ListData, bool> p, Func<Exception> missing)
        {
            lock (SPStore.Sync) return new SPList(_web.D.Lists.FirstOrDefault(p) ?? throw missing(), _web);
        }
        public SPList this[string strListName] => Find(x => SPStore.Eq(x.Title, strListName), () => new ArgumentException("List '" + strListName + "' does not exist at site with URL '" + _web.Url + "'."));
        public SPList this[Guid uniqueID] => Find(x => x.Id == uniqueID, () => new SPException("List does not exist: " + uniqueID));
        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            if (string.IsNullOrEmpty(title)) throw new ArgumentNullException("title");
            ListData l = ListData.Create(title, description, templateType == SPListTemplateType.DocumentLibrary);
            lock (SPStore.Sync)
            {
                if (_web.D.Lists.Any(x => SPStore.Eq(x.Title, title))) throw new SPException("A list with the title \"" + title + "\" already exists.");
                _web.D.Lists.Add(l);
            }
            return l.Id;
        }
        public IEnumerator GetEnumerator() { lock (SPStore.Sync) return _web.D.Lists.Select(l => new SPList(l, _web)).ToList().GetEnumerator(); }
    }

    public class SPFieldCollection
    {
        private readonly ListData _list;
        internal SPFieldCollection(ListData l) { _list = l; }
        /// <summary>
        /// The bRequired flag is ignored, so no value is ever required; SharePoint makes the field
        /// required on new and updated items.
        /// </summary>
        public string Add(string strDisplayName, SPFieldType type, bool bRequired)
        {
            lock (SPStore.Sync)
            {
                if (_list.Fields.ContainsKey(strDisplayName)) throw new SPException("A duplicate field name \"" + strDisplayName + "\" was found.");
                _list.Fields.Add(strDisplayName, type);
            }
            return strDisplayName;
        }
    }

    // A copy of a row; Update() writes the changed fields back (or adds the row when it is new).
    public class SPListItem
    {
        private readonly Dictionary<string, object> _values;
        private readonly HashSet<string> _dirty = new HashSet<string>(SPStore.CI);
        internal SPListItem(SPList list, Dictionary<string, object> values) { ParentList = list; _values = values; }

        public SPList ParentList { get; }
        public SPWeb Web => ParentList.ParentWeb;
        public int ID => _values.TryGetValue("ID", out object v) ? (int)v : 0;
        public string Title { get => this["Title"] as string; set => this["Title"] = value; }
        public SPFile File { get { lock (SPStore.Sync) return ID == 0 ? null : ParentList.D.Files?.FirstOrDefault(f => f.ItemId == ID); } }

        public object this[string fieldName]
        {
            get
            {
                lock (SPStore.Sync) if (!ParentList.D.Fields.ContainsKey(fieldName)) throw new ArgumentException("Value does not fall within the expected range: no field \"" + fieldName + "\".");
                return _values.TryGetValue(fieldName, out object v) ? v : null;
            }
            set
            {
                if (SPStore.Eq(fieldName, "ID")) throw new ArgumentException("The ID field is read-only.");
                lock (SPStore.Sync) _values[fieldName] = ParentList.D.Convert(fieldName, value);
                _dirty.Add(fieldName);
            }
        }

        public void Update()
        {
            lock (SPStore.Sync)
            {
                if (ID == 0) _values["ID"] = ParentList.D.Insert(new Dictionary<string, object>(_values, SPStore.CI));
                else
                {
                    var row = ParentList.D.Row(ID) ?? throw new SPException("Item does not exist. It may have been deleted by another user.");
                    foreach (string f in _dirty) row[f] = _values[f];
                }
                _dirty.Clear();
            }
        }

        public void Delete()
        {
            SPFile f = File;
            if (f != null) { f.Delete(); return; }
            lock (SPStore.Sync) if (!ParentList.D.Rows.Remove(ParentList.D.Row(ID))) throw new SPException("Item does not exist. It may have been deleted by another user.");
        }
    }

    public class SPListItemCollection : IEnumerable
    {
        private readonly SPList _list;
        private readonly List<SPListItem> _items;
        internal SPListItemCollection(SPList list, List<SPListItem> items) { _list = list; _items = items; }
        public int Count => _items.Count;
        public SPListItem this[int index] => _items[index];
        public SPListItem Add() => new SPListItem(_list, new Dictionary<string, object>(SPStore.CI));
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class SPQuery
    {
        public string Query { get; set; }
    }

    public class SPFolder
    {
        internal SPFolder(ListData lib) { Files = new SPFileCollection(lib); Name = lib.Title; }
        public string Name { get; }
        public SPFileCollection Files { get; }
    }

    public class SPFolderCollection
    {
        private readonly SPWeb _web;
        internal SPFolderCollection(SPWeb web) { _web = web; }
        public SPFolder this[string urlOfFolder]
        {
            get
            {
                lock (SPStore.Sync)
                    return new SPFolder(_web.D.Lists.FirstOrDefault(x => x.Files != null && SPStore.Eq(x.Title, urlOfFolder.Trim('/')))
                        ?? throw new ArgumentException("There is no folder \"" + urlOfFolder + "\" in web \"" + _web.Url + "\"."));
            }
        }
    }

    public class SPFileCollection : IEnumerable
    {
        private readonly ListData _lib;
        internal SPFileCollection(ListData lib) { _lib = lib; }
        public int Count { get { lock (SPStore.Sync) return _lib.Files.Count; } }
        public SPFile this[string urlOfFile]
        {
            get
            {
                string name = urlOfFile.Substring(urlOfFile.LastIndexOf('/') + 1);
                lock (SPStore.Sync) return _lib.Files.FirstOrDefault(f => SPStore.Eq(f.Name, name)) ?? throw new ArgumentException("File \"" + urlOfFile + "\" does not exist in \"" + _lib.Title + "\".");
            }
        }
        public IEnumerator GetEnumerator() { lock (SPStore.Sync) return _lib.Files.ToList().GetEnumerator(); }
    }

    public class SPFileVersion
    {
        /// <summary>
        /// Carries no data in this stub; SharePoint's file version exposes its label, its author
        /// and when it was created.
        /// </summary>
        internal SPFileVersion() { }
    }

    // A file of a Pages library, shared by every request: it changes at once, under the store's lock.
    public class SPFile
    {
        public enum SPCheckOutStatus { None, ShortTerm, LongTerm }
        internal readonly WebData WebD;
        internal readonly ListData Lib;
        internal readonly int ItemId;
        private readonly List<SPFileVersion> _versions = new List<SPFileVersion>();
        private string _checkedOutBy;
        private SPFileLevel _level = SPFileLevel.Draft;
        internal SPFile(WebData web, ListData lib, int itemId, string name) { WebD = web; Lib = lib; ItemId = itemId; Name = name; }

        public string Name { get; }
        public Guid UniqueId { get; } = Guid.NewGuid();
        public string Title { get { lock (SPStore.Sync) return Lib.Row(ItemId)?["Title"] as string; } }
        public string Url => Lib.Title + "/" + Name;
        public string ServerRelativeUrl => WebD.ServerRelativeUrl.TrimEnd('/') + "/" + Url;
        public bool Exists { get { lock (SPStore.Sync) return Lib.Files.Contains(this); } }
        public SPFileLevel Level { get { lock (SPStore.Sync) return _checkedOutBy != null ? SPFileLevel.Checkout : _level; } }
        public SPCheckOutStatus CheckOutStatus { get { lock (SPStore.Sync) return _checkedOutBy != null ? SPCheckOutStatus.LongTerm : SPCheckOutStatus.None; } }
        public SPUser CheckedOutBy { get { string by; lock (SPStore.Sync) by = _checkedOutBy; return SPStore.UserFor(by, false); } }
        public ReadOnlyCollection<SPFileVersion> Versions { get { lock (SPStore.Sync) return _versions.ToList().AsReadOnly(); } }
        public SPListItem Item
        {
            get
            {
                var list = new SPList(Lib, new SPWeb(WebD, new SPSite(SPStore.SiteId)));
                lock (SPStore.Sync) return new SPListItem(list, new Dictionary<string, object>(Lib.Row(ItemId) ?? throw new SPException("The file \"" + Url + "\" has been deleted."), SPStore.CI));
            }
        }

        private static string Actor
        {
            get
            {
                var id = HttpContext.Current?.User?.Identity;
                return id != null && id.IsAuthenticated ? id.Name : "SHAREPOINT\\system";
            }
        }

        // Checking out, in, publishing and deleting need edit rights on the web, as in SharePoint.
        private void Demand()
        {
            if (!new SPWeb(WebD, new SPSite(SPStore.SiteId)).DoesUserHavePermissions(SPBasePermissions.EditListItems))
                throw new UnauthorizedAccessException("Access denied: you have no right to edit \"" + Url + "\".");
        }

        private void Do(bool mustBeOut, Action a)
        {
            Demand();
            lock (SPStore.Sync)
            {
                if (!Lib.Files.Contains(this)) throw new SPException("The file \"" + Url + "\" has been deleted.");
                if (mustBeOut != (_checkedOutBy != null))
                    throw new SPException(mustBeOut ? "The file \"" + Url + "\" is not checked out." : "The file \"" + Url + "\" is checked out for editing by " + _checkedOutBy + ".");
                a();
            }
        }

        public void CheckOut() { Do(false, () => _checkedOutBy = Actor); }
        public void UndoCheckOut() { Do(true, () => _checkedOutBy = null); }
        /// <summary>
        /// The comment is discarded here, and a check-in with minor versions enabled adds no
        /// version entry; SharePoint records a minor version that carries the comment.
        /// </summary>
        public void CheckIn(string comment) { Do(true, () => { _checkedOutBy = null; if (Lib.EnableMinorVersions) _level = SPFileLevel.Draft; else PublishDraft(); }); }
        /// <summary>
        /// The comment is discarded in this stub.
        /// </summary>
        public void Publish(string comment) { Do(false, PublishDraft); }

        // A published file counts a version; publishing it again before a new draft changes nothing.
        private void PublishDraft()
        {
            if (_level == SPFileLevel.Published) return;
            _versions.Add(new SPFileVersion());
            _level = SPFileLevel.Published;
        }

        /// <summary>
        /// Does nothing here: this stub keeps no file content or properties that Update could
        /// write.
        /// </summary>
        public void Update() { }
        public void Delete()
        {
            Demand();
            lock (SPStore.Sync) if (!Lib.Files.Remove(this) || !Lib.Rows.Remove(Lib.Row(ItemId))) throw new SPException("The file \"" + Url + "\" has been deleted.");
        }
    }
}
