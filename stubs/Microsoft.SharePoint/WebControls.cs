// Stand-in for SharePoint 2010 (Microsoft.SharePoint.WebControls): the web controls this project uses.
// Field controls instantiate the RenderingTemplate named by DefaultTemplateName (DisplayTemplateName in display
// mode) from the .ascx control templates (~/_CONTROLTEMPLATES/*.ascx) into their TemplateContainer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint.WebControls
{
    public enum SPControlMode { Invalid, Display, Edit, New }

    /// <summary>SharePoint's grid: a GridView.</summary>
    public class SPGridView : GridView
    {
    }

    public class TemplateContainer : Control, INamingContainer
    {
    }

    /// <summary>A named template of an .ascx control template file.</summary>
    [ParseChildren(true)]
    public class RenderingTemplate : Control
    {
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(TemplateContainer))]
        public ITemplate Template { get; set; }

        /// <summary>Finds the template among the top-level .ascx files of ~/_CONTROLTEMPLATES, which are read once a page.</summary>
        internal static ITemplate Find(Page page, string name)
        {
            if (string.IsNullOrEmpty(name) || page == null || HttpRuntime.AppDomainAppPath == null) return null;
            Dictionary<string, ITemplate> templates = page.Items[typeof(RenderingTemplate)] as Dictionary<string, ITemplate>;
            if (templates == null)
            {
                page.Items[typeof(RenderingTemplate)] = templates = new Dictionary<string, ITemplate>();
                string folder = Path.Combine(HttpRuntime.AppDomainAppPath, "_CONTROLTEMPLATES");
                if (Directory.Exists(folder))
                    foreach (string file in Directory.GetFiles(folder, "*.ascx"))
                        Collect(page.LoadControl("~/_CONTROLTEMPLATES/" + Path.GetFileName(file)), templates);
            }
            ITemplate found;
            return templates.TryGetValue(name, out found) ? found : null;
        }

        private static void Collect(Control control, Dictionary<string, ITemplate> templates)
        {
            RenderingTemplate template = control as RenderingTemplate;
            if (template != null && template.ID != null && !templates.ContainsKey(template.ID)) templates[template.ID] = template.Template;
            foreach (Control child in control.Controls) Collect(child, templates);
        }
    }

    public class TemplateBasedControl : WebControl, INamingContainer
    {
        private TemplateContainer container;
        private bool instantiated;

        public TemplateBasedControl() : base(HtmlTextWriterTag.Span) { }

        public SPControlMode ControlMode { get; set; }
        protected virtual string DefaultTemplateName { get { return null; } }

        public TemplateContainer TemplateContainer
        {
            get
            {
                EnsureChildControls();
                return container;
            }
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            container = new TemplateContainer();
            Controls.Add(container);
            ITemplate template = RenderingTemplate.Find(Page, DefaultTemplateName);
            if (template != null)
            {
                template.InstantiateIn(container);
                instantiated = true;
            }
        }

        protected bool TemplateInstantiated { get { return instantiated; } }
    }

    public class BaseFieldControl : TemplateBasedControl
    {
        private string displayTemplateName;
        private SPListItem listItem;

        public Guid ListId { get; set; }
        public int ItemId { get; set; }
        public string FieldName { get; set; }

        public virtual string DisplayTemplateName
        {
            get { return displayTemplateName; }
            set { displayTemplateName = value; }
        }

        public SPList List { get { return SPContext.Current.Web.Lists[ListId]; } }

        public SPField Field
        {
            get { return string.IsNullOrEmpty(FieldName) ? null : List.Fields.GetFieldByInternalName(FieldName); }
        }

        public SPListItem ListItem
        {
            get { return listItem ?? (ItemId > 0 ? listItem = List.GetItemById(ItemId) : null); }
        }

        /// <summary>The field's value of the item, as Field.GetFieldValue gives it from the stored value.</summary>
        public object ItemFieldValue
        {
            get
            {
                object stored = ListItem == null ? null : ListItem[Field.Id];
                return stored == null ? null : Field.GetFieldValue(Convert.ToString(stored, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        public virtual object Value { get; set; }

        public virtual void Validate() { }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureChildControls();
            if (!Page.IsPostBack && ControlMode == SPControlMode.Edit && ItemFieldValue != null)
                Value = ItemFieldValue;
        }

        protected override void Render(HtmlTextWriter output)
        {
            if (ControlMode == SPControlMode.Display && !TemplateInstantiated) RenderFieldForDisplay(output);
            else base.Render(output);
        }

        protected virtual void RenderFieldForDisplay(HtmlTextWriter output)
        {
            if (Field != null) output.Write(Field.GetFieldValueAsHtml(ItemFieldValue));
        }
    }

    /// <summary>Shows a field of an item through the field's own rendering control.</summary>
    public class CompositeField : BaseFieldControl
    {
        protected override void CreateChildControls()
        {
            Controls.Clear();
            BaseFieldControl control = Field.FieldRenderingControl;
            control.ListId = ListId;
            control.ItemId = ItemId;
            control.FieldName = FieldName;
            control.ControlMode = ControlMode;
            Controls.Add(control);
        }

        /// <summary>
        /// This stub writes only the field's own rendering control. In SharePoint, a composite
        /// field's template also shows the field's title and description around it.
        /// </summary>
        protected override void Render(HtmlTextWriter output)
        {
            RenderChildren(output);
        }
    }

    /// <summary>The base of the pages in _layouts.</summary>
    public class LayoutsPageBase : Page
    {
    }

    /// <summary>The page's ribbon.</summary>
    public class SPRibbon
    {
        /// <summary>
        /// Setting this only stores a flag and shows or hides nothing, while in SharePoint it
        /// controls whether the ribbon's command UI is shown.
        /// </summary>
        public bool CommandUIVisible { get; set; }

        public static SPRibbon GetCurrent(Page page)
        {
            // GetCurrent never returns null in this stub: it creates a plain object the first time
            // and keeps one per page in page.Items. SharePoint returns the ribbon control on the
            // page, which is null when the page has no ribbon.
            SPRibbon ribbon = page.Items[typeof(SPRibbon)] as SPRibbon;
            if (ribbon == null) page.Items[typeof(SPRibbon)] = ribbon = new SPRibbon();
            return ribbon;
        }
    }

    public class BaseTextField : BaseFieldControl
    {
        protected TextBox textBox;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            textBox = TemplateContainer.FindControl("TextField") as TextBox;
        }

        public override object Value
        {
            get
            {
                EnsureChildControls();
                return textBox == null ? ItemFieldValue : textBox.Text;
            }
            set
            {
                EnsureChildControls();
                if (textBox != null) textBox.Text = value == null ? "" : value.ToString();
            }
        }
    }

    public class TextField : BaseTextField
    {
        protected override string DefaultTemplateName { get { return ControlMode == SPControlMode.Display ? DisplayTemplateName : "TextField"; } }
    }

    public class NoteField : BaseTextField
    {
        protected override string DefaultTemplateName { get { return ControlMode == SPControlMode.Display ? DisplayTemplateName : "NoteField"; } }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public sealed class SPHttpUtility
    {
        public static string HtmlEncode(string value) { return HttpUtility.HtmlEncode(value); }
    }
}
