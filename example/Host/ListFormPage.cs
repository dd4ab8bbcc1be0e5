// Example site: SharePoint's list forms. ListForm.aspx?List={id}&ID={item}&Mode=New|Edit|Display shows each field
// through its FieldRenderingControl and saves through the control's Value, validated by the field's GetValidatedString.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ExampleHost
{
    public class ListFormPage : Page
    {
        /// <summary>
        /// Internal names of fields left out of the form, along with any hidden field.
        /// </summary>
        private static readonly string[] systemFields = { "ID", "Author", "Editor", "Created", "Modified" };
        private readonly List<BaseFieldControl> controls = new List<BaseFieldControl>();
        private SPList list;
        private int itemId;
        private SPControlMode mode;
        private Label error;

        public static string Url(SPList list, int id, SPControlMode mode)
        {
            // The ID parameter is dropped when id is 0 or less, so Url(list, 0, SPControlMode.New)
            // under the application root gives /ListForm.aspx?List={list guid}&Mode=New; format B
            // wraps the GUID in braces.
            return VirtualPathUtility.ToAbsolute("~/ListForm.aspx") + "?List=" + list.ID.ToString("B") + (id > 0 ? "&ID=" + id : "") + "&Mode=" + mode;
        }

        /// <summary>
        /// The controls are built in OnInit so the field controls and the Save button exist before
        /// postback data and click events are processed; built later, saving would not fire.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // new Guid throws when List is missing or malformed.
            list = ExampleModule.Site.RootWeb.Lists[new Guid(Request.QueryString["List"])];
            // A missing or non-numeric ID leaves itemId at 0, which Save treats as a new item.
            int.TryParse(Request.QueryString["ID"], out itemId);
            // Mode defaults to Display; Enum.Parse throws for a name that is not an SPControlMode
            // member.
            mode = (SPControlMode)Enum.Parse(typeof(SPControlMode), Request.QueryString["Mode"] ?? "Display");
            Title = list.Title;
            HtmlForm form = new HtmlForm { ID = "form1" };
            Controls.Add(new LiteralControl("<html><head><title>" + HttpUtility.HtmlEncode(list.Title) + "</title></head><body><h1>" + HttpUtility.HtmlEncode(list.Title) + ": " + mode + "</h1>"));
            Controls.Add(form);
            Controls.Add(new LiteralControl("</body></html>"));
            error = new Label { ID = "error", ForeColor = System.Drawing.Color.Red };
            form.Controls.Add(error);
            form.Controls.Add(new LiteralControl("<table>"));
            foreach (SPField field in list.Fields.Cast<SPField>().Where(f => !f.Hidden && !systemFields.Contains(f.InternalName)))
            {
                BaseFieldControl control = field.FieldRenderingControl;
                // IDs are derived from the internal name so each control keeps the same ID across
                // requests and gets its posted value back.
                control.ID = "field_" + field.InternalName;
                control.ListId = list.ID;
                control.ItemId = itemId;
                control.FieldName = field.InternalName;
                control.ControlMode = mode;
                controls.Add(control);
                form.Controls.Add(new LiteralControl("<tr><td>" + HttpUtility.HtmlEncode(field.Title) + (field.Required ? " *" : "") + "</td><td>"));
                form.Controls.Add(control);
                form.Controls.Add(new LiteralControl("</td></tr>"));
            }
            form.Controls.Add(new LiteralControl("</table>"));
            // Display mode offers an edit link to the same item; New and Edit get a Save button.
            if (mode == SPControlMode.Display)
                form.Controls.Add(new HyperLink { ID = "edit", Text = "Edit item", NavigateUrl = Url(list, itemId, SPControlMode.Edit) });
            else
            {
                Button save = new Button { ID = "save", Text = "Save" };
                save.Click += Save;
                form.Controls.Add(save);
            }
            form.Controls.Add(new LiteralControl(" <a href=\"" + list.DefaultView.ServerRelativeUrl + "\">Back to the list</a>"));
        }

        private void Save(object sender, EventArgs e)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            try
            {
                // Every value is validated before anything is written: the first
                // SPFieldValidationException shows its message and leaves the item untouched.
                foreach (BaseFieldControl control in controls)
                    values[control.FieldName] = list.Fields.GetFieldByInternalName(control.FieldName).GetValidatedString(control.Value);
            }
            catch (SPFieldValidationException ex)
            {
                error.Text = HttpUtility.HtmlEncode(ex.Message);
                return;
            }
            SPListItem item = itemId > 0 ? list.GetItemById(itemId) : list.AddItem();
            // In a document library the AddItem result is replaced by the list item of a new empty
            // file; for example, Title Notes with no FileLeafRef gives a file named Notes.
            if (itemId == 0 && list is SPDocumentLibrary)
            {
                // an item of a library is a document: a new one is an empty file named by Name (else Title)
                string name;
                values.TryGetValue("FileLeafRef", out name);
                item = list.RootFolder.Files.Add(string.IsNullOrEmpty(name) ? values["Title"] : name, new byte[0]).ListItemAllFields;
            }
            // All validated strings are set before a single Update.
            foreach (KeyValuePair<string, string> value in values) item[value.Key] = value.Value;
            item.Update();
            // After Update, item.ID holds the new item's ID, so the redirect shows the saved item.
            Response.Redirect(Url(list, item.ID, SPControlMode.Display));
        }
    }
}
