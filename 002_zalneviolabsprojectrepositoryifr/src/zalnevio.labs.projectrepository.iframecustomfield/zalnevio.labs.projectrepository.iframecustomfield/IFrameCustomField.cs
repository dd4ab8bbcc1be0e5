/*
 * Defines a SharePoint multi-column field that stores a link and a display text, plus the control
 * that renders it. The field class gives out a control bound to its internal name, and it rejects
 * an empty link when the field is required. In new and edit modes the control fills two text boxes
 * from a two-slot value through its Value property. In display mode it points an iframe at the
 * stored link, but only for http, https or scheme-less links, and sizes the iframe from the
 * field's custom properties. It also shows the stored text HTML-encoded below the frame.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System.Security.Permissions;
using Microsoft.SharePoint.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using ZALNEVIO.Labs.SharePoint.Extensions.Helper;

namespace ZALNEVIO.Labs.ProjectRepository.IFrameCustomField
{
    /// <summary>
    /// Represent iframe field in SharePoint List
    /// </summary>
    public class IFrameCustomField : SPFieldMultiColumn
    {
        #region Constructors
        public const string RESOURCES_FILE = "ZALNEVIO.Labs.ProjectRepository.IFrameCustomField";

        /// <summary>
        /// Custom List field constructor
        /// </summary>
        /// <param name="fields">List fields colection</param>
        /// <param name="fieldName">Field short name</param>
        public IFrameCustomField(SPFieldCollection fields, string fieldName) : base(fields, fieldName) { }

        /// <summary>
        /// Custom List field constructor
        /// </summary>
        /// <param name="fields">List fields colection</param>
        /// <param name="typeName">Name of custom field</param>
        /// <param name="displayName">Field full name</param>
        public IFrameCustomField(SPFieldCollection fields, string typeName, string displayName) 
            : base(fields, typeName, displayName) { }
        #endregion

        #region Render Method
        /// <summary>
        /// Returns the control that renders the field.
        /// </summary>
        public override BaseFieldControl FieldRenderingControl
        {
            [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
            get
            {
                BaseFieldControl fieldControl =
                    new IFrameCustomFieldControl();
                // Binding by InternalName lets the control read and write this field's value on
                // the list item.
                fieldControl.FieldName = InternalName;
                return fieldControl;
            }
        }
        #endregion

        #region Methods
        public override string GetValidatedString(object value)
        {
            if (Required)
            {
                // Slot 0 holds the link, so a required field fails on a null value or an empty
                // link. An empty display text alone is accepted. The error message is the field
                // title followed by the localized "_REQUIRED" text.
                if (value == null || ((SPFieldMultiColumnValue)value)[0] == "")
                    throw new SPFieldValidationException(Title +
                        SPUtilityHelper.GetLocalizedString("_REQUIRED", RESOURCES_FILE));
            }

            // When the required check passes, or the field is optional, the base class produces
            // the stored string.
            return base.GetValidatedString(value);
        }
        #endregion
    }

    class IFrameCustomFieldControl : BaseFieldControl
    {
        public const string RESOURCES_FILE = "ZALNEVIO.Labs.ProjectRepository.IFrameCustomField";
        /// <summary>
        /// The value has two slots: index 0 is the link address and index 1 is the text shown under
        /// the frame.
        /// </summary>
        const int MULTICOLUMN_NUMBER = 2;

        #region Controls
        protected Label lblLink;
        protected Label lblShowedText;
        protected Label lblForDisplay;
        protected TextBox tbLink;
        protected TextBox tbShowedText;
        HtmlControl iframe;
        #endregion

        /// <summary>
        /// Default template for outputting field in custom new/edit forms.
        /// </summary>
        protected override string DefaultTemplateName
        {
            get
            {
                // Display mode reuses the display template, while new and edit forms load the
                // "IFrameCustomField" template.
                if (ControlMode == SPControlMode.Display)
                    return DisplayTemplateName;
                else
                    return "IFrameCustomField";
            }
        }

        /// <summary>
        /// Default template for displaying the field in regular list views.
        /// </summary>
        public override string DisplayTemplateName
        {
            get
            {
                return "IFrameCustomFieldForDisplay";
            }
            set
            {
                base.DisplayTemplateName = value;
            }
        }

        #region Control Initialization
        /// <summary>
        /// Creates the child controls from the template
        /// </summary>
        protected override void CreateChildControls()
        {
            // The base call instantiates the template, so the FindControl lookups below only work
            // after it. A control missing from the template comes back null.
            base.CreateChildControls();

            lblLink = (Label)TemplateContainer.FindControl("lblLink");
            lblShowedText = (Label)TemplateContainer.FindControl("lblShowedText");
            lblForDisplay = (Label)TemplateContainer.FindControl("lblForDisplay");
            tbLink = (TextBox)TemplateContainer.FindControl("tbLink");
            tbShowedText = (TextBox)TemplateContainer.FindControl("tbShowedText");
            iframe = (HtmlControl)TemplateContainer.FindControl("iframe");

            if (ControlMode != SPControlMode.Display)
            {
                // Label captions are set only on the first request of a new or edit form and are
                // not reassigned on postback.
                if (!Page.IsPostBack && (ControlMode == SPControlMode.Edit ||
                    ControlMode == SPControlMode.New))
                {
                    lblLink.Text = SPUtilityHelper.GetLocalizedString("ADDRESS", RESOURCES_FILE);
                    lblShowedText.Text = SPUtilityHelper.GetLocalizedString("SHOWED_TEXT", RESOURCES_FILE);
                }
            }
            else
            {
                // These custom properties are copied verbatim into the iframe's width and height
                // attributes.
                string addressWidth = (string)Field.GetCustomProperty("iframeWidth");
                string addressHeight = (string)Field.GetCustomProperty("iframeHeight");
                string frameborder = (string)Field.GetCustomProperty("iframeBorder");

                SPFieldMultiColumnValue fieldValue =
                    (SPFieldMultiColumnValue)ItemFieldValue;

                if (fieldValue != null)
                {
                    if (iframe != null)
                    {
                        if (!string.IsNullOrEmpty(fieldValue[0]) && IsAllowedFrameSource(fieldValue[0]))
                        {
                            iframe.Attributes.Add("src", fieldValue[0]);
                            iframe.Attributes.Add("width", addressWidth);
                            iframe.Attributes.Add("height", addressHeight);

                            // The border setting is compared with the localized "YES" string, so
                            // the stored property must match that text in the current language.
                            if (frameborder == SPUtilityHelper.GetLocalizedString("YES", RESOURCES_FILE))
                                iframe.Attributes.Add("frameborder", "1");
                            else
                                iframe.Attributes.Add("frameborder", "0");

                            iframe.DataBind();
                        }
                        else
                            iframe.Visible = false;
                    }

                    // The display text is HTML-encoded before it goes into the label, so markup in
                    // it shows as plain text.
                    if (!string.IsNullOrEmpty(fieldValue[1]))
                        lblForDisplay.Text = SPHttpUtility.HtmlEncode(fieldValue[1]);
                }
                else
                    iframe.Visible = false;
            }
        }

        /// <summary>
        /// Absolute URIs are allowed only with the http or https scheme. A string that does not
        /// parse as absolute is allowed only if no colon appears before its first '/', '?' or '#'.
        /// </summary>
        private static bool IsAllowedFrameSource(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
                return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;

            // Example: for "pages/a.aspx?x=b:c", end is 5, head is "pages" and has no colon, so
            // the method returns true. The colon inside the query is ignored.
            int end = url.IndexOfAny(new char[] { '/', '?', '#' });
            string head = end < 0 ? url : url.Substring(0, end);
            return head.IndexOf(':') < 0;
        }
        #endregion

        #region Controls Collection
        /// <summary>
        /// Property "Value" that returns object of SPFieldMultiColumnValue
        /// with contains collection of values
        /// </summary>
        public override object Value
        {
            get
            {
                // The text boxes exist only after the child controls are created. The getter then
                // builds a fresh two-slot value from their current text.
                this.EnsureChildControls();

                SPFieldMultiColumnValue fieldValue = new
                    SPFieldMultiColumnValue(MULTICOLUMN_NUMBER);

                fieldValue[0] = tbLink.Text;
                fieldValue[1] = tbShowedText.Text;

                return fieldValue;
            }
            set
            {
                this.EnsureChildControls();

                // A null value becomes an empty two-slot value, so the assignments below clear
                // both boxes instead of failing on a null cast result.
                SPFieldMultiColumnValue fieldValue =
                    (SPFieldMultiColumnValue)value ?? new SPFieldMultiColumnValue(MULTICOLUMN_NUMBER);

                tbLink.Text = fieldValue[0];
                tbShowedText.Text = fieldValue[1];
            }
        }
        #endregion
    }
}
