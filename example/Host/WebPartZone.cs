// Example site: SharePoint's web part zone, reduced to one part. It sets the part's [WebBrowsable] properties
// from the query string (in place of the tool pane) and renders the part's child controls, as SharePoint's zones do.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;

namespace ExampleHost
{
    public class WebPartZone : Control, INamingContainer
    {
        /// <summary>Assembly-qualified type name of the web part.</summary>
        public string PartType { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ExampleModule.Site.ToString();
            WebPart part = (WebPart)Activator.CreateInstance(Type.GetType(PartType, true));
            part.ID = "part";
            foreach (PropertyInfo property in part.GetType().GetProperties())
            {
                string value = Page.Request.QueryString[property.Name];
                if (value != null && property.IsDefined(typeof(WebBrowsableAttribute), true))
                    property.SetValue(part, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value), null);
            }
            Controls.Add(part);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"zone\">");
            foreach (Control child in Controls[0].Controls) child.RenderControl(writer);
            writer.Write("</div>");
        }
    }
}
