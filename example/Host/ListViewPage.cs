// Example site: the page at a view's URL; shows the view's items (filtered by the view's CAML query).
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ExampleHost
{
    public class ListViewPage : Page
    {
        protected override void Render(HtmlTextWriter writer)
        {
            // The view comes from Context.Items; without it view is null and reading ParentList
            // throws.
            SPView view = (SPView)Context.Items["SPView"];
            SPList list = view.ParentList;
            writer.Write("<html><head><title>{0} - {1}</title></head><body><h1>{0}: {1}</h1><table border=\"1\"><tr>",
                HttpUtility.HtmlEncode(list.Title), HttpUtility.HtmlEncode(view.Title));
            // One column per view field, in view order, used for the header and for every row.
            string[] fields = view.ViewFields.Cast<string>().ToArray();
            foreach (string field in fields) writer.Write("<th>{0}</th>", HttpUtility.HtmlEncode(list.Fields.GetFieldByInternalName(field).Title));
            writer.Write("<th></th></tr>");
            // GetItems(view) applies the view's query, so only matching rows appear, in its order.
            foreach (SPListItem item in list.GetItems(view))
            {
                writer.Write("<tr>");
                foreach (string field in fields)
                    writer.Write("<td>{0}</td>", list.Fields.GetFieldByInternalName(field).GetFieldValueAsHtml(item[field]));
                writer.Write("<td><a href=\"{0}\">Display</a> <a href=\"{1}\">Edit</a></td></tr>",
                    ListFormPage.Url(list, item.ID, SPControlMode.Display), ListFormPage.Url(list, item.ID, SPControlMode.Edit));
            }
            // Id 0 leaves ID out of the URL, so the link opens an empty New form.
            writer.Write("</table><p><a href=\"{0}\">New item</a></p></body></html>", ListFormPage.Url(list, 0, SPControlMode.New));
        }
    }
}
