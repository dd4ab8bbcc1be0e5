/*
 * Renders the field on SharePoint forms. Display mode uses the ImageProxyFieldControlForDisplay
 * template and points its ImageDisplay image at the proxy handler with resize=False. Other modes
 * use the ImageProxyFieldControl template with its TextField text box.
 */
using System;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ZALNEVIO.Labs.ProjektRepository.ImageProxyField
{
    public class ImageProxyFieldControl : BaseTextField
    {
        protected Image imageDisplay;

        protected override string DefaultTemplateName
        {
            get
            {
                if (ControlMode == SPControlMode.Display)
                    return DisplayTemplateName;
                return "ImageProxyFieldControl";
            }
        }

        public override string DisplayTemplateName
        {
            // Always returns the fixed template name; a value set here only reaches the base
            // property.
            get
            {
                return "ImageProxyFieldControlForDisplay";
            }
            set
            {
                base.DisplayTemplateName = value;
            }
        }


        protected override void CreateChildControls()
        {
            // Without a bound field, no template is loaded and no child controls are created.
            if (this.Field == null)
            {
                return;
            }

            base.CreateChildControls();

            if (base.ControlMode == SPControlMode.Edit)
            {
                this.textBox = (TextBox)TemplateContainer.FindControl("TextField");
            }
            if (ControlMode == SPControlMode.Display)
            {
                imageDisplay = (Image)(TemplateContainer.FindControl("ImageDisplay"));
                imageDisplay.ImageUrl = ImageProxyService.ImageProxyServiceHandler.CreateProxyUrlForImage(this.Field, this.ListItem, false);
            }
        }


        public override object Value
        {
            get
            {
                // Child controls must exist before the base text-field value is read or written;
                // Convert.ToString turns a null value into an empty string.
                this.EnsureChildControls();
                if (this.Page.IsPostBack)
                    return Convert.ToString(base.Value);
                else
                    return Convert.ToString(base.Value);
            }
            set
            {
                this.EnsureChildControls();
                base.Value = value;
            }
        }
    }
}
