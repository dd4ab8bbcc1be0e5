// Stand-in for SharePoint 2010: runs a CAML query (<Where> and <OrderBy>) over a list's stored rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    internal static class Caml
    {
        internal static IEnumerable<Dictionary<string, object>> Select(SPList list, IEnumerable<Dictionary<string, object>> rows, string query)
        {
            if (string.IsNullOrWhiteSpace(query)) return rows.ToList();
            XElement root = XElement.Parse(query.TrimStart().StartsWith("<Query") ? query : "<Query>" + query + "</Query>");
            XElement where = root.Element("Where");
            IEnumerable<Dictionary<string, object>> result = rows.Where(r => where == null || !where.HasElements || Matches(list, r, where.Elements().First())).ToList();
            XElement orderBy = root.Element("OrderBy");
            if (orderBy != null)
                foreach (XElement fieldRef in orderBy.Elements("FieldRef").Reverse())
                {
                    string name = FieldName(list, fieldRef);
                    bool descending = "FALSE".Equals((string)fieldRef.Attribute("Ascending"), StringComparison.OrdinalIgnoreCase);
                    result = descending ? result.OrderByDescending(r => Get(r, name), Comparer.Instance) : result.OrderBy(r => Get(r, name), Comparer.Instance);
                }
            return result.ToList();
        }

        private static object Get(Dictionary<string, object> row, string name)
        {
            object value;
            row.TryGetValue(name, out value);
            return value;
        }

        private static string FieldName(SPList list, XElement fieldRef)
        {
            string id = (string)fieldRef.Attribute("ID");
            if (id != null) return list.Fields[new Guid(id)].InternalName;
            string name = (string)fieldRef.Attribute("Name");
            SPField field = list.Fields.Find(name);
            return field == null ? name : field.InternalName;
        }

        private static bool Matches(SPList list, Dictionary<string, object> row, XElement condition)
        {
            switch (condition.Name.LocalName)
            {
                case "And": return condition.Elements().All(c => Matches(list, row, c));
                case "Or": return condition.Elements().Any(c => Matches(list, row, c));
            }
            XElement fieldRef = condition.Element("FieldRef");
            object stored = Get(row, FieldName(list, fieldRef));
            string text = stored == null ? "" : Text(stored);
            bool lookupId = "TRUE".Equals((string)fieldRef.Attribute("LookupId"), StringComparison.OrdinalIgnoreCase);
            string[] parts = text.Split(new[] { ";#" }, StringSplitOptions.None);
            if (parts.Length > 1 && (stored is string))
                text = lookupId ? parts[0] : string.Join(";#", parts.Where((p, i) => i % 2 == 1));
            XElement valueElement = condition.Element("Value");
            string value = valueElement == null ? "" : valueElement.Value;
            string type = valueElement == null ? "" : (string)valueElement.Attribute("Type") ?? "";
            switch (condition.Name.LocalName)
            {
                case "IsNull": return text.Length == 0;
                case "IsNotNull": return text.Length > 0;
                case "Contains": return text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                case "BeginsWith": return text.StartsWith(value, StringComparison.OrdinalIgnoreCase);
                case "Eq": return Compare(text, value, type) == 0;
                case "Neq": return Compare(text, value, type) != 0;
                case "Gt": return text.Length > 0 && Compare(text, value, type) > 0;
                case "Geq": return text.Length > 0 && Compare(text, value, type) >= 0;
                case "Lt": return text.Length > 0 && Compare(text, value, type) < 0;
                case "Leq": return text.Length > 0 && Compare(text, value, type) <= 0;
                // Any other element throws here, including <In>, <Includes>, <NotIncludes>,
                // <DateRangesOverlap> and <Membership>, which SharePoint 2010 evaluates.
                default: throw new SPException("Unsupported CAML element <" + condition.Name.LocalName + ">.");
            }
        }

        private static string Text(object value)
        {
            if (value is DateTime) return ((DateTime)value).ToString("s", CultureInfo.InvariantCulture);
            if (value is bool) return (bool)value ? "1" : "0";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static int Compare(string text, string value, string type)
        {
            double a, b;
            if ((type == "Number" || type == "Integer" || type == "Counter" || type == "Currency" || type == "Lookup")
                && double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out a) && double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out b))
                return a.CompareTo(b);
            DateTime x, y;
            // Only the dates are compared here, and a Value's IncludeTimeValue="TRUE" attribute is
            // ignored, whereas SharePoint then compares the times as well.
            if (type == "DateTime" && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out x) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out y))
                return x.Date.CompareTo(y.Date);
            return string.Compare(text, value, StringComparison.OrdinalIgnoreCase);
        }

        private class Comparer : IComparer<object>
        {
            internal static readonly Comparer Instance = new Comparer();
            public int Compare(object x, object y)
            {
                if (x is IComparable && y != null && x.GetType() == y.GetType()) return ((IComparable)x).CompareTo(y);
                return string.Compare(x == null ? "" : Text(x), y == null ? "" : Text(y), StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
