/*
 * A text-field control that renders an ontology data field with its own templates. In display mode
 * the stored value is shown in a label; in the other modes it is a text box. Validation is left to
 * OntologyDataField when saving.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature
{
    public class OntologyDataFieldControl : TextField
    {
        protected Label valueForDisplay;

        /// <summary>
        /// Gets or sets the contents.
        /// </summary>
        public IEnumerable<IIndividual> Contents { get; set; }

        /// <summary>
        /// Display mode uses "OntologyDataFieldControlForDisplay" and all other modes use
        /// "OntologyDataFieldControl". The templates must contain controls with IDs TextField and
        /// ValueForDisplay.
        /// </summary>
        protected override string DefaultTemplateName  
        {
            get
            {
                if (this.ControlMode == SPControlMode.Display)
                {
                    return this.DisplayTemplateName;
                }
                else
                {
                    return "OntologyDataFieldControl";
                }
            }
        }

        public override string DisplayTemplateName
        {
            get
            {
                return "OntologyDataFieldControlForDisplay";
            }
            set
            {
                base.DisplayTemplateName = value;
            }
        }

        Dictionary<string, string> listContents = new Dictionary<string, string>();

        /// <summary>
        /// Builds nothing until a field is bound. The base template is created first so that its
        /// child controls can be found by ID.
        /// </summary>
        protected override void CreateChildControls()
        {
            if (Field != null)
            {
                base.CreateChildControls();
                textBox = (TextBox)TemplateContainer.FindControl("TextField");
                valueForDisplay = (Label)TemplateContainer.FindControl("ValueForDisplay");

                if(this.ControlMode == SPControlMode.Display)
                {
                    // Casts the raw item value to string, so a non-string value would throw here.
                    valueForDisplay.Text = (string)this.ItemFieldValue;
                }
            }
        }

        public override object Value
        {
            get
            {
                this.EnsureChildControls();

                if (!Page.IsPostBack)
                {
                    return base.Value;
                }

                return base.Value;
            }
            set
            {
                this.EnsureChildControls();
                base.Value = (string)value;
            }
        }

        /// <summary>
        /// Leaving this empty means the form accepts any input; checks run in
        /// OntologyDataField.GetValidatedString instead.
        /// </summary>
        public override void Validate()
        {
            // do nothing, this is done on the actual field type for saving
            
        }

       
    }


    /// <summary>
    /// Returns a valid result for every value, so GetValidatedString can fail only on the required
    /// check or the base text check.
    /// </summary>
    internal class OntologyDataFieldValidationRule : System.Windows.Controls.ValidationRule
    {
        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            return new System.Windows.Controls.ValidationResult(true, "good");
        }
    }
}
