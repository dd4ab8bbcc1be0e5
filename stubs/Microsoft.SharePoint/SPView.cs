// Stand-in for SharePoint 2010 (Microsoft.SharePoint): list views (their CAML query, fields and page URL),
// and items as a DataTable of the view's fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Microsoft.SharePoint
{
    public class SPView
    {
        internal SPView(SPList list, string title, IEnumerable<string> viewFields, string query, uint rowLimit, bool paged)
        {
            ParentList = list;
            ID = Guid.NewGuid();
            Title = title;
            Query = query ?? "";
            RowLimit = rowLimit;
            Paged = paged;
            ViewFields = new SPViewFieldCollection(list);
            foreach (string field in viewFields) ViewFields.Add(field);
            string page = new string(title.Where(char.IsLetterOrDigit).ToArray()), folder = list.RootFolder.Url + (list.BaseType == SPBaseType.DocumentLibrary ? "/Forms/" : "/");
            Url = folder + (page.Length == 0 || list.Views.views.Any(v => v.Url == folder + page + ".aspx") ? page + ID.ToString("N") : page) + ".aspx";
        }

        public Guid ID { get; private set; }
        public string Title { get; set; }
        public string Query { get; set; }
        public uint RowLimit { get; set; }
        public bool Paged { get; set; }
        public SPList ParentList { get; private set; }
        public SPViewFieldCollection ViewFields { get; private set; }

        /// <summary>Web-relative URL of the view's page.</summary>
        public string Url { get; private set; }
        public string ServerRelativeUrl { get { return ParentList.ParentWeb.ServerRelativeUrl.TrimEnd('/') + "/" + Url; } }

        /// <summary>
        /// Empty here, so nothing is saved; SharePoint's SPView.Update writes the changed view back
        /// to the content database, while in this stub the property setters take effect at once.
        /// </summary>
        public void Update() { }
    }

    public class SPViewFieldCollection : IEnumerable
    {
        private readonly SPList list;
        private readonly List<string> names = new List<string>();

        internal SPViewFieldCollection(SPList list) { this.list = list; }

        public void Add(string strField)
        {
            SPField field = list.Fields.Find(strField);
            string name = field == null ? strField : field.InternalName;
            if (!names.Contains(name)) names.Add(name);
        }

        public void Add(SPField field) { Add(field.InternalName); }

        public StringCollection ToStringCollection()
        {
            StringCollection collection = new StringCollection();
            collection.AddRange(names.ToArray());
            return collection;
        }

        public IEnumerator GetEnumerator() { return names.GetEnumerator(); }
    }

    public class SPViewCollection : IEnumerable
    {
        private readonly SPList list;
        internal readonly List<SPView> views = new List<SPView>();

        internal SPViewCollection(SPList list) { this.list = list; }

        public SPView this[string strDisplayName]
        {
            get
            {
                SPView view = views.FirstOrDefault(v => v.Title == strDisplayName);
                if (view == null) throw new ArgumentException("Value does not fall within the expected range.");
                return view;
            }
        }

        public SPView this[Guid guid]
        {
            get
            {
                SPView view = views.FirstOrDefault(v => v.ID == guid);
                if (view == null) throw new ArgumentException("Value does not fall within the expected range.");
                return view;
            }
        }

        public enum SPViewType { Html, Grid, Calendar, Recurrence, Chart, Gantt }

        public SPView Add(string strViewName, StringCollection strCollViewFields, string strQuery, uint iRowLimit, bool bPaged, bool bMakeViewDefault)
        {
            return Add(strViewName, strCollViewFields, strQuery, iRowLimit, bPaged, bMakeViewDefault, SPViewType.Html, false);
        }

        public SPView Add(string strViewName, StringCollection strCollViewFields, string strQuery, uint iRowLimit, bool bPaged, bool bMakeViewDefault, SPViewType type, bool bPersonalView)
        {
            // The view type and the personal-view flag are ignored, so every view here is shared;
            // SharePoint creates a personal view, seen only by its creator, when bPersonalView is
            // true.
            SPView view = new SPView(list, strViewName, strCollViewFields.Cast<string>(), strQuery, iRowLimit, bPaged);
            views.Add(view);
            if (bMakeViewDefault || list.DefaultView == null) list.DefaultView = view;
            return view;
        }

        public void Delete(Guid viewId)
        {
            SPView view = this[viewId];
            views.Remove(view);
            if (list.DefaultView == view) list.DefaultView = views.FirstOrDefault();
        }

        public IEnumerator GetEnumerator() { return views.ToList().GetEnumerator(); }
    }

    public partial class SPListItemCollection
    {
        /// <summary>A table of the view's fields (all visible fields without a view), raw stored values as text.</summary>
        public DataTable GetDataTable()
        {
            // An empty collection gives a table with columns and no rows, unlike SharePoint, which
            // returns null when there are no items.
            IEnumerable<string> names = viewFields ?? list.Fields.Cast<SPField>().Where(f => !f.Hidden).Select(f => f.InternalName);
            DataTable table = new DataTable();
            foreach (string name in names) table.Columns.Add(name, typeof(string));
            foreach (SPListItem item in items)
            {
                DataRow row = table.NewRow();
                foreach (DataColumn column in table.Columns)
                {
                    object value = item.Stored(column.ColumnName);
                    row[column] = value == null ? (object)DBNull.Value : Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
