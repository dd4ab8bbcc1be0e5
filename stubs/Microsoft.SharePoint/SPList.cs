// Stand-in for SharePoint 2010 (Microsoft.SharePoint): lists, fields and items, kept in memory.
// An SPListItem is a copy of the stored row: its changes are stored by Update(), as in SharePoint.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.SharePoint
{
    public enum SPListTemplateType { GenericList = 100, DocumentLibrary = 101 }
    public enum SPBaseType { GenericList = 0, DocumentLibrary = 1 }
    public enum SPFieldType { Invalid, Integer, Text, Note, DateTime, Counter, Choice, Lookup, Boolean, Number, Currency, URL, Computed, Guid = 14, MultiChoice, Calculated = 17, File, User = 20, Error = 24 }

    public static class SPBuiltInFieldId
    {
        /// <summary>
        /// These three ids are not the ones SharePoint gives its ID, Created and Modified fields,
        /// so code that hard-codes SharePoint's ids for them finds no field here.
        /// </summary>
        public static readonly Guid ID = new Guid("{f1a1e2c3-0000-4000-8000-000000000001}");
        public static readonly Guid Created = new Guid("{f1a1e2c3-0000-4000-8000-000000000002}");
        public static readonly Guid Modified = new Guid("{f1a1e2c3-0000-4000-8000-000000000003}");
        public static readonly Guid Title = new Guid("{fa564e0f-0c70-4ab9-b863-0177e6ddd247}");
        public static readonly Guid Author = new Guid("{1df5e554-ec7e-46a6-901d-d85a3881cb18}");
        public static readonly Guid Editor = new Guid("{d31655d1-1d5b-4511-95a1-7a09e9b75bf2}");
    }

    public class SPListCollection : IEnumerable
    {
        internal const int ListNotFound = -2130575322;
        private readonly SPWeb web;
        private readonly List<SPList> lists = new List<SPList>();

        internal SPListCollection(SPWeb web) { this.web = web; }

        public SPList this[Guid uniqueID]
        {
            get
            {
                SPList list = lists.FirstOrDefault(l => l.ID == uniqueID);
                if (list == null) throw new SPException("List does not exist.", ListNotFound);
                return list;
            }
        }

        public SPList this[string strListName]
        {
            get
            {
                SPList list = TryGetList(strListName);
                if (list == null) throw new ArgumentException("List '" + strListName + "' does not exist at site with URL '" + web.Url + "'.");
                return list;
            }
        }

        public SPList TryGetList(string listTitle)
        {
            return lists.FirstOrDefault(l => l.Title.Equals(listTitle, StringComparison.OrdinalIgnoreCase));
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            if (TryGetList(title) != null) throw new SPException("A list, survey, discussion board, or document library with the specified title already exists in this Web site.");
            SPList list = templateType == SPListTemplateType.DocumentLibrary ? new SPDocumentLibrary(web, title) : new SPList(web, title, templateType);
            lists.Add(list);
            return list.ID;
        }

        /// <summary>The site collection's Web Part Gallery, which SharePoint creates with every site collection.</summary>
        internal void AddWebPartGallery()
        {
            lists.Add(new SPDocumentLibrary(web, "Web Part Gallery", "_catalogs/wp") { Hidden = true });
        }

        public IEnumerator GetEnumerator() { return lists.ToList().GetEnumerator(); }
    }

    public class SPList : SPSecurableObject
    {
        private readonly SPWeb web;
        internal readonly List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        private int nextItemId = 1;

        internal SPList(SPWeb web, string title, SPListTemplateType templateType, string url = null)
        {
            this.web = web;
            ID = Guid.NewGuid();
            Title = title;
            BaseTemplate = templateType;
            string folder = new string(title.Where(c => "~\"#%&*:<>?/\\{|}".IndexOf(c) < 0).ToArray()).Trim();
            RootFolder = new SPFolder(web, url ?? (templateType == SPListTemplateType.DocumentLibrary ? folder : "Lists/" + folder), this);
            Fields = new SPFieldCollection(this);
            Fields.AddBuiltIn(SPBuiltInFieldId.ID, "ID", "ID", SPFieldType.Counter);
            Fields.AddBuiltIn(SPBuiltInFieldId.Title, "Title", "Title", SPFieldType.Text);
            Fields.AddBuiltIn(SPBuiltInFieldId.Author, "Author", "Created By", SPFieldType.User);
            Fields.AddBuiltIn(SPBuiltInFieldId.Editor, "Editor", "Modified By", SPFieldType.User);
            Fields.AddBuiltIn(SPBuiltInFieldId.Created, "Created", "Created", SPFieldType.DateTime);
            Fields.AddBuiltIn(SPBuiltInFieldId.Modified, "Modified", "Modified", SPFieldType.DateTime);
            // FileLeafRef gets a fresh Guid in each library here, whereas SharePoint's FileLeafRef
            // has one fixed built-in id.
            if (templateType == SPListTemplateType.DocumentLibrary) Fields.AddBuiltIn(Guid.NewGuid(), "FileLeafRef", "Name", SPFieldType.File);
            Views = new SPViewCollection(this);
            Views.Add(templateType == SPListTemplateType.DocumentLibrary ? "All Documents" : "All Items", new System.Collections.Specialized.StringCollection { templateType == SPListTemplateType.DocumentLibrary ? "FileLeafRef" : "Title" }, "", 30, true, true);
        }

        public Guid ID { get; private set; }
        public string Title { get; set; }
        public bool Hidden { get; set; }
        public SPListTemplateType BaseTemplate { get; private set; }
        public SPBaseType BaseType { get { return BaseTemplate == SPListTemplateType.DocumentLibrary ? SPBaseType.DocumentLibrary : SPBaseType.GenericList; } }
        public SPWeb ParentWeb { get { return web; } }
        public SPFolder RootFolder { get; private set; }
        public SPFieldCollection Fields { get; private set; }
        internal override SPSecurableObject ParentSecurable { get { return web; } }

        public SPListItemCollection Items
        {
            get { return new SPListItemCollection(this, rows.Select(r => new SPListItem(this, r))); }
        }

        public SPListItem AddItem() { return new SPListItem(this, null); }

        public SPListItem GetItemById(int id)
        {
            Dictionary<string, object> row = rows.FirstOrDefault(r => (int)r["ID"] == id);
            if (row == null) throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
            return new SPListItem(this, row);
        }

        public SPListItemCollection GetItems(SPQuery query)
        {
            return new SPListItemCollection(this, Caml.Select(this, rows, query.Query).Select(r => new SPListItem(this, r)));
        }

        public string DefaultViewUrl { get { return DefaultView.ServerRelativeUrl; } }
        public string DefaultDisplayFormUrl { get { return RootFolder.ServerRelativeUrl + "/DispForm.aspx"; } }

        public SPListItemCollection GetItems(SPView view)
        {
            return new SPListItemCollection(this, Caml.Select(this, rows, view.Query).Select(r => new SPListItem(this, r)), view.ViewFields.Cast<string>().ToList());
        }

        public SPViewCollection Views { get; private set; }
        public SPView DefaultView { get; internal set; }

        /// <summary>
        /// Does nothing: changes to a list's properties such as Title or Hidden take effect at once
        /// here, without the Update that SharePoint needs to store them.
        /// </summary>
        public void Update() { }

        internal Dictionary<string, object> Store(Dictionary<string, object> row, Dictionary<string, object> values, bool system)
        {
            if (row == null)
            {
                row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                values["ID"] = nextItemId++;
                values["UniqueId"] = Guid.NewGuid();
                if (!values.ContainsKey("Author")) values["Author"] = web.CurrentUser.ID + ";#" + web.CurrentUser.Name;
                values["Created"] = DateTime.Now;
                rows.Add(row);
            }
            if (!system)
            {
                values["Editor"] = web.CurrentUser.ID + ";#" + web.CurrentUser.Name;
                values["Modified"] = DateTime.Now;
            }
            foreach (KeyValuePair<string, object> value in values) row[value.Key] = value.Value;
            return row;
        }
    }

    public class SPFolder
    {
        internal SPFolder(SPWeb web, string url, SPList list)
        {
            ParentWeb = web;
            Url = url;
            Properties = new Hashtable();
            Files = new SPFileCollection(list);
        }

        public SPFileCollection Files { get; private set; }

        public SPWeb ParentWeb { get; private set; }
        public string Url { get; private set; }
        public string Name { get { return Url.Substring(Url.LastIndexOf('/') + 1); } }
        public string ServerRelativeUrl { get { return ParentWeb.ServerRelativeUrl.TrimEnd('/') + "/" + Url; } }
        public Hashtable Properties { get; private set; }
        public void Update() { }
    }

    public class SPField
    {
        private readonly SPFieldCollection fields;

        public SPField(SPFieldCollection fields, string fieldName) : this(fields, "Text", fieldName) { }

        public SPField(SPFieldCollection fields, string typeName, string displayName)
        {
            this.fields = fields;
            Id = Guid.NewGuid();
            Title = displayName;
            TypeAsString = typeName;
            SPFieldType type;
            Type = Enum.TryParse(typeName, out type) ? type : SPFieldType.Invalid;
        }

        public Guid Id { get; internal set; }
        public string Title { get; set; }
        public string InternalName { get; internal set; }
        public string StaticName { get { return InternalName; } }
        public SPFieldType Type { get; internal set; }
        public string TypeAsString { get; private set; }
        public bool Required { get; set; }
        public bool Hidden { get; set; }
        public SPList ParentList { get { return fields.List; } }

        private readonly Dictionary<string, object> customProperties = new Dictionary<string, object>();

        public object GetCustomProperty(string propertyName)
        {
            object value;
            return customProperties.TryGetValue(propertyName, out value) ? value : FieldTypes.Default(TypeAsString, propertyName);
        }

        public void SetCustomProperty(string propertyName, object propertyValue) { customProperties[propertyName] = propertyValue; }

        /// <summary>
        /// Only Note fields get a NoteField and every other type gets a TextField here, whereas
        /// SharePoint gives type-specific controls such as DateTimeField or BooleanField.
        /// </summary>
        public virtual Microsoft.SharePoint.WebControls.BaseFieldControl FieldRenderingControl
        {
            get { return Type == SPFieldType.Note ? (Microsoft.SharePoint.WebControls.BaseFieldControl)new Microsoft.SharePoint.WebControls.NoteField() : new Microsoft.SharePoint.WebControls.TextField(); }
        }

        public virtual object GetFieldValue(string value) { return value; }
        /// <summary>What the item's indexer gives for a stored value.</summary>
        internal virtual object FromStored(object value) { return value; }
        public virtual string GetFieldValueForEdit(object value) { return GetFieldValueAsText(value); }
        public virtual string GetFieldValueAsText(object value) { return value == null ? "" : Convert.ToString(value, CultureInfo.CurrentCulture); }
        public virtual string GetFieldValueAsHtml(object value) { return System.Web.HttpUtility.HtmlEncode(GetFieldValueAsText(value)); }
        public virtual string GetValidatedString(object value) { return value == null ? "" : value.ToString(); }
        public virtual bool Filterable { get { return true; } }
        public virtual Type FieldValueType { get { return typeof(string); } }
        public virtual void ParseAndSetValue(SPListItem item, string value) { item[Id] = value; }
        public string Group { get; set; }

        /// <summary>
        /// Does nothing: changes to a field's properties apply at once here, without the Update
        /// that SharePoint needs.
        /// </summary>
        public virtual void Update() { }
    }

    public class SPFieldCollection : IEnumerable
    {
        private readonly List<SPField> fields = new List<SPField>();

        internal SPFieldCollection(SPList list) { List = list; }

        internal SPList List { get; private set; }
        public SPField this[Guid id]
        {
            get
            {
                SPField field = fields.FirstOrDefault(f => f.Id == id);
                if (field == null) throw new ArgumentException("Value does not fall within the expected range.");
                return field;
            }
        }

        public SPField this[string strDisplayName]
        {
            get
            {
                SPField field = fields.FirstOrDefault(f => f.Title == strDisplayName);
                if (field == null) throw new ArgumentException("Field '" + strDisplayName + "' does not exist.");
                return field;
            }
        }

        public bool Contains(Guid id) { return fields.Any(f => f.Id == id); }

        public bool ContainsField(string fieldName) { return Find(fieldName) != null; }

        public SPField GetField(string strName)
        {
            SPField field = Find(strName);
            if (field == null) throw new ArgumentException("Field '" + strName + "' does not exist.");
            return field;
        }

        public SPField GetFieldByInternalName(string strName)
        {
            SPField field = fields.FirstOrDefault(f => f.InternalName == strName);
            if (field == null) throw new ArgumentException("Field '" + strName + "' does not exist.");
            return field;
        }

        internal SPField Find(string name)
        {
            return fields.FirstOrDefault(f => f.InternalName == name) ?? fields.FirstOrDefault(f => f.Title == name);
        }

        public SPField CreateNewField(string typeName, string displayName)
        {
            return FieldTypes.Create(this, typeName, displayName);
        }

        public SPField TryGetFieldByStaticName(string staticName)
        {
            return fields.FirstOrDefault(f => f.StaticName == staticName);
        }

        /// <summary>Adds the field a &lt;Field Type=.. DisplayName=.. ID=.. Required=../&gt; element describes; its internal name comes from the display name.</summary>
        public string AddFieldAsXml(string strXml)
        {
            // Attributes other than Type, DisplayName, ID and Required, such as Group or Hidden,
            // are ignored here, though SharePoint applies them.
            System.Xml.Linq.XElement schema = System.Xml.Linq.XElement.Parse(strXml);
            SPField field = CreateNewField((string)schema.Attribute("Type"), (string)schema.Attribute("DisplayName"));
            if (schema.Attribute("ID") != null) field.Id = new Guid((string)schema.Attribute("ID"));
            field.Required = "TRUE".Equals((string)schema.Attribute("Required"), StringComparison.OrdinalIgnoreCase);
            return Add(field);
        }

        public string Add(string strDisplayName, SPFieldType type, bool bRequired)
        {
            SPField field = CreateNewField(type.ToString(), strDisplayName);
            field.Required = bRequired;
            return Add(field);
        }

        public string Add(SPField field)
        {
            // SharePoint escapes characters it does not allow, for example a space as _x0020_, and
            // cuts the name at 32 characters; here they are dropped and nothing is cut, so "Due
            // Date" becomes DueDate rather than Due_x0020_Date, and a taken name gets 0, 1, …
            // appended, so a second "Title" field becomes Title0.
            string name = new string(field.Title.Where(char.IsLetterOrDigit).ToArray());
            if (name.Length == 0) name = "Field";
            string unique = name;
            for (int i = 0; fields.Any(f => f.InternalName == unique); i++) unique = name + i;
            field.InternalName = unique;
            fields.Add(field);
            return unique;
        }

        internal void AddBuiltIn(Guid id, string internalName, string title, SPFieldType type)
        {
            fields.Add(new SPField(this, type.ToString(), title) { Id = id, InternalName = internalName });
        }

        public IEnumerator GetEnumerator() { return fields.GetEnumerator(); }
    }

    public abstract class SPItem : SPSecurableObject
    {
        public abstract object this[string fieldName] { get; set; }
        public abstract object this[Guid fieldId] { get; set; }
        public abstract int ID { get; }
        public abstract void Update();
    }

    public class SPListItem : SPItem
    {
        private readonly SPList list;
        private Dictionary<string, object> row;
        private readonly Dictionary<string, object> values;

        internal SPListItem(SPList list, Dictionary<string, object> row)
        {
            this.list = list;
            this.row = row;
            values = row == null ? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) : new Dictionary<string, object>(row, StringComparer.OrdinalIgnoreCase);
        }

        public SPList ParentList { get { return list; } }
        public SPFieldCollection Fields { get { return list.Fields; } }
        public override int ID { get { object id; return values.TryGetValue("ID", out id) ? (int)id : 0; } }
        public string Title { get { return this["Title"] as string; } }
        public SPFile File { get { return row != null && row.ContainsKey(SPFile.Content) ? new SPFile(list, row) : null; } }
        public SPWeb Web { get { return list.ParentWeb; } }
        public string Url { get { return list.RootFolder.Url + "/" + (File != null ? File.Name : ID + "_.000"); } }
        public Guid UniqueId { get { object id = Stored("UniqueId"); return id == null ? Guid.Empty : (Guid)id; } }
        public string Name { get { return File != null ? File.Name : Title; } }
        internal override SPSecurableObject ParentSecurable { get { return list; } }

        public override object this[string fieldName]
        {
            get { SPField field = Field(fieldName); object value; values.TryGetValue(field.InternalName, out value); return field.FromStored(value); }
            set { values[Field(fieldName).InternalName] = Normalize(value); }
        }

        public override object this[Guid fieldId]
        {
            get { SPField field = list.Fields[fieldId]; object value; values.TryGetValue(field.InternalName, out value); return field.FromStored(value); }
            set { values[list.Fields[fieldId].InternalName] = Normalize(value); }
        }

        internal object Stored(string internalName)
        {
            object value;
            values.TryGetValue(internalName, out value);
            return value;
        }

        /// <summary>An empty text is stored as no value, a multi-column value as its text, as in SharePoint.</summary>
        private static object Normalize(object value)
        {
            if (value is SPFieldMultiColumnValue) return value.ToString();
            return value as string == "" ? null : value;
        }

        private SPField Field(string name)
        {
            SPField field = list.Fields.Find(name);
            if (field == null) throw new ArgumentException("Value does not fall within the expected range.");
            return field;
        }

        public override void Update() { row = list.Store(row, values, false); }

        public void SystemUpdate() { row = list.Store(row, values, true); }

        public void Delete()
        {
            if (row != null) list.rows.Remove(row);
        }
    }

    public partial class SPListItemCollection : IEnumerable
    {
        private readonly SPList list;
        private readonly List<SPListItem> items;
        private readonly IEnumerable<string> viewFields;

        internal SPListItemCollection(SPList list, IEnumerable<SPListItem> items, IEnumerable<string> viewFields = null)
        {
            this.list = list;
            this.items = items.ToList();
            this.viewFields = viewFields;
        }

        public int Count { get { return items.Count; } }
        public SPListItem this[int index] { get { return items[index]; } }

        public SPListItem this[Guid uniqueId]
        {
            get
            {
                SPListItem item = items.FirstOrDefault(i => i.UniqueId == uniqueId);
                if (item == null) throw new ArgumentException("Value does not fall within the expected range.");
                return item;
            }
        }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>
    /// Only the Query text exists here; SPQuery's RowLimit, ViewFields and Folder are absent, so
    /// every matching row is returned.
    /// </summary>
    public class SPQuery
    {
        public string Query { get; set; }
    }

    public class SPItemEventDataCollection
    {
        private readonly Hashtable values = new Hashtable();
        public object this[string fieldName] { get { return values[fieldName]; } set { values[fieldName] = value; } }
    }

    /// <summary>What an event receiver is handed; the stand-in's host makes it for a list.</summary>
    public class SPItemEventProperties
    {
        public SPItemEventProperties(SPList list)
        {
            List = list;
            AfterProperties = new SPItemEventDataCollection();
        }

        public SPList List { get; private set; }
        public SPItemEventDataCollection AfterProperties { get; private set; }
    }

    public class SPFieldMultiColumnValue
    {
        public const string Delimiter = ";#";
        private readonly List<string> values = new List<string>();

        public SPFieldMultiColumnValue(int size) { for (int i = 0; i < size; i++) values.Add(""); }

        public SPFieldMultiColumnValue(string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue)) return;
            string inner = fieldValue.StartsWith(Delimiter) ? fieldValue.Substring(2) : fieldValue;
            if (inner.EndsWith(Delimiter)) inner = inner.Substring(0, inner.Length - 2);
            values.AddRange(inner.Split(new[] { Delimiter }, StringSplitOptions.None));
        }

        public string this[int index] { get { return values[index]; } set { values[index] = value; } }
        public override string ToString() { return Delimiter + string.Join(Delimiter, values) + Delimiter; }
    }
}
