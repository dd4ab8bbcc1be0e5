// Stand-in for SharePoint 2010 (Microsoft.SharePoint.Taxonomy): the managed metadata term store of a site
// collection, kept in memory (groups, term sets, terms with labels and custom properties), and the taxonomy field
// whose form control offers the terms of its term set and stores the chosen one as a TaxonomyFieldValue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.Taxonomy
{
    public class TaxonomySession
    {
        /// <summary>
        /// One in-memory term store per site collection ID, shared by every session for that site
        /// and lost when the process ends; SharePoint reads its term stores from the managed
        /// metadata service.
        /// </summary>
        private static readonly Dictionary<Guid, TermStore> stores = new Dictionary<Guid, TermStore>();

        public TaxonomySession(SPSite site)
        {
            TermStore store;
            lock (stores)
                if (!stores.TryGetValue(site.ID, out store)) stores[site.ID] = store = new TermStore();
            TermStores = new TermStoreCollection(store);
        }

        public TermStoreCollection TermStores { get; private set; }

        public Term GetTerm(Guid id)
        {
            return TermStores[0].Groups.SelectMany(g => g.TermSets).SelectMany(s => s.AllTerms).FirstOrDefault(t => t.Id == id);
        }
    }

    public class TermStoreCollection
    {
        private readonly TermStore store;
        internal TermStoreCollection(TermStore store) { this.store = store; }
        /// <summary>
        /// Only index 0 is accepted because there is a single store here; SharePoint's collection
        /// holds a store for each connected managed metadata service.
        /// </summary>
        public TermStore this[int index] { get { if (index != 0) throw new ArgumentOutOfRangeException("index"); return store; } }
    }

    public class TermStore
    {
        internal TermStore()
        {
            Id = Guid.NewGuid();
            Groups = new GroupCollection();
        }

        public Guid Id { get; private set; }
        public GroupCollection Groups { get; private set; }

        public Group CreateGroup(string name)
        {
            if (Groups.Any(g => g.Name == name)) throw new InvalidOperationException("A group named " + name + " already exists.");
            Group group = new Group(this, name);
            Groups.items.Add(group);
            return group;
        }

        public TermSet GetTermSet(Guid termSetId)
        {
            return Groups.SelectMany(g => g.TermSets).FirstOrDefault(s => s.Id == termSetId);
        }

        /// <summary>
        /// Empty: changes made through this stub are kept as soon as they are made, while
        /// SharePoint saves term store changes only when CommitAll is called.
        /// </summary>
        public void CommitAll() { }
    }

    public class TaxonomyItemCollection<T> : IEnumerable<T>
    {
        internal readonly List<T> items = new List<T>();
        private readonly Func<T, string> name;
        internal TaxonomyItemCollection(Func<T, string> name) { this.name = name; }

        public T this[string itemName]
        {
            get
            {
                T item = items.FirstOrDefault(i => name(i) == itemName);
                if (item == null) throw new ArgumentOutOfRangeException("itemName", "Specified argument was out of the range of valid values.");
                return item;
            }
        }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class GroupCollection : TaxonomyItemCollection<Group> { internal GroupCollection() : base(g => g.Name) { } }
    public class TermSetCollection : TaxonomyItemCollection<TermSet> { internal TermSetCollection() : base(s => s.Name) { } }
    public class TermCollection : TaxonomyItemCollection<Term> { internal TermCollection() : base(t => t.Name) { } }

    public class Group
    {
        internal Group(TermStore store, string name)
        {
            TermStore = store;
            Name = name;
            TermSets = new TermSetCollection();
        }

        public string Name { get; set; }
        public TermStore TermStore { get; private set; }
        public TermSetCollection TermSets { get; private set; }

        public TermSet CreateTermSet(string name)
        {
            TermSet set = new TermSet(this, name);
            TermSets.items.Add(set);
            return set;
        }
    }

    /// <summary>A term set or a term: both hold terms.</summary>
    public abstract class TermSetItem
    {
        protected TermSetItem(string name)
        {
            Id = Guid.NewGuid();
            Name = name;
            Terms = new TermCollection();
        }

        public Guid Id { get; private set; }
        public string Name { get; set; }
        public TermCollection Terms { get; private set; }
        internal abstract TermSet OwnerTermSet { get; }

        public Term CreateTerm(string name, int lcid)
        {
            Term term = new Term(OwnerTermSet, name, lcid);
            Terms.items.Add(term);
            return term;
        }

        internal IEnumerable<Term> AllTerms
        {
            get { return Terms.SelectMany(t => new[] { t }.Concat(t.AllTerms)); }
        }
    }

    public class TermSet : TermSetItem
    {
        internal TermSet(Group group, string name) : base(name) { Group = group; }
        public Group Group { get; private set; }
        public TermStore TermStore { get { return Group.TermStore; } }
        internal override TermSet OwnerTermSet { get { return this; } }
    }

    public class Label
    {
        internal Label(string value, int language) { Value = value; Language = language; }
        public string Value { get; private set; }
        public int Language { get; private set; }
    }

    public class Term : TermSetItem
    {
        private readonly TermSet termSet;
        private readonly Dictionary<string, string> customProperties = new Dictionary<string, string>();
        private readonly List<Label> labels = new List<Label>();

        internal Term(TermSet termSet, string name, int lcid) : base(name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            this.termSet = termSet;
            labels.Add(new Label(name, lcid));
        }

        internal override TermSet OwnerTermSet { get { return termSet; } }
        public IDictionary<string, string> CustomProperties { get { return new ReadOnlyDictionary<string, string>(customProperties); } }
        public IEnumerable<Label> Labels { get { return labels; } }

        /// <summary>
        /// isDefault is ignored and the label is only appended; in SharePoint, true makes it the
        /// default label for that language.
        /// </summary>
        public Label CreateLabel(string labelName, int lcid, bool isDefault)
        {
            Label label = new Label(labelName, lcid);
            labels.Add(label);
            return label;
        }

        public void SetCustomProperty(string name, string value) { customProperties[name] = value; }
    }

    /// <summary>A taxonomy field's value; stored as "Label|TermGuid".</summary>
    public class TaxonomyFieldValue
    {
        public TaxonomyFieldValue(string fieldValue)
        {
            int bar = (fieldValue ?? "").LastIndexOf('|');
            if (bar >= 0)
            {
                Label = fieldValue.Substring(0, bar);
                TermGuid = fieldValue.Substring(bar + 1);
            }
        }

        public string Label { get; set; }
        public string TermGuid { get; set; }
        public override string ToString() { return Label + "|" + TermGuid; }
    }

    public class TaxonomyField : SPField
    {
        public TaxonomyField(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        public Guid SspId { get; set; }
        public Guid TermSetId { get; set; }
        public bool AllowMultipleValues { get; set; }

        internal TermSet TermSet
        {
            get { return new TaxonomySession(ParentList.ParentWeb.Site).TermStores[0].GetTermSet(TermSetId); }
        }

        public override object GetFieldValue(string value)
        {
            return string.IsNullOrEmpty(value) ? null : new TaxonomyFieldValue(value);
        }

        internal override object FromStored(object value)
        {
            return value is string ? GetFieldValue((string)value) : value;
        }

        public override string GetFieldValueAsText(object value)
        {
            TaxonomyFieldValue taxonomyValue = value as TaxonomyFieldValue;
            return taxonomyValue == null ? "" : taxonomyValue.Label;
        }

        public override BaseFieldControl FieldRenderingControl
        {
            get { return new TaxonomyFieldControl(); }
        }
    }

    /// <summary>The taxonomy field's form control: a choice of the terms of the field's term set.</summary>
    public class TaxonomyFieldControl : BaseFieldControl
    {
        private DropDownList terms;

        /// <summary>
        /// The control offers a single choice and ignores AllowMultipleValues, whereas SharePoint's
        /// taxonomy control accepts several terms when the field allows them.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (ControlMode == SPControlMode.Display) return;
            terms = new DropDownList { ID = "Terms" };
            terms.Items.Add(new ListItem("", ""));
            TermSet set = ((TaxonomyField)Field).TermSet;
            if (set != null)
                foreach (Term term in set.AllTerms) terms.Items.Add(new ListItem(term.Name, term.Name + "|" + term.Id));
            TemplateContainer.Controls.Add(terms);
        }

        public override object Value
        {
            get
            {
                EnsureChildControls();
                return terms == null || terms.SelectedValue.Length == 0 ? null : new TaxonomyFieldValue(terms.SelectedValue);
            }
            set
            {
                EnsureChildControls();
                if (terms != null && value != null) terms.SelectedValue = value.ToString();
            }
        }
    }
}
