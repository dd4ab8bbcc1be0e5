/*
 * A text field type that records which ontology and property URI it stands for. Both values are
 * stored as field custom properties and cached in private fields on first read. Input is checked
 * in GetValidatedString, and the rendering control is OntologyDataFieldControl.
 */
using System;
using System.Security.Permissions;
using System.Web;
using System.Windows.Controls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.WebControls;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature
{
    /// <summary>
    /// Representation of a data field backed by an ontology.
    /// </summary>
    public class OntologyDataField : SPFieldText
    {
        private Guid ontologyGuid;
        private Uri propertyUri;

        /// <summary>
        /// Gets or sets the ontology GUID.
        /// </summary>
        public Guid OntologyGuid
        {
            get
            {
                // Guid.Empty means "not loaded yet". A missing or malformed property is swallowed,
                // leaves Empty, and is retried on the next read.
                if (this.ontologyGuid == Guid.Empty)
                {
                    try
                    {
                        this.ontologyGuid = new Guid((string)this.GetCustomProperty("OntologyGuid"));
                    }
                    catch
                    {
                    }
                }

                return this.ontologyGuid;
            }
            set
            {
                this.ontologyGuid = value;
                this.SetCustomProperty("OntologyGuid", value.ToString());
            }
        }

        /// <summary>
        /// Gets or sets the property URI.
        /// </summary>
        public Uri PropertyUri
        {
            get
            {
                if (this.propertyUri == null)
                {
                    // No guard here: a missing custom property makes the Uri constructor throw.
                    this.propertyUri = new Uri((string)this.GetCustomProperty("PropertyUri"));    
                }

                return this.propertyUri;
            }

            set
            {
                this.propertyUri = value;
                this.SetCustomProperty("PropertyUri", value.ToString());
            }
        }

        public OntologyDataField(SPFieldCollection fields,
            string fieldName)
            : base(fields, fieldName)
        {
        }

        public OntologyDataField(SPFieldCollection fields,
            string typeName,
            string displayName)
            : base(fields, typeName, displayName)
        {
        }

        public override BaseFieldControl FieldRenderingControl
        {
            [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
            get
            {
                return new OntologyDataFieldControl();
            }
        }



        /// <summary>
        /// A required field fails when the value is null, empty, or not a string, because of the
        /// "as string" cast. Otherwise the value goes through the validation rule and then the base
        /// text-field check.
        /// </summary>
        public override string GetValidatedString(object value)
        {
            if (this.Required && string.IsNullOrEmpty(value as string))
            {
                throw new SPFieldValidationException(this.Title + " must have a value.");
            }

            var rule = new OntologyDataFieldValidationRule();
            var result = rule.Validate(value, System.Globalization.CultureInfo.InvariantCulture);

            if (!result.IsValid)
            {
                throw new SPFieldValidationException((string)result.ErrorContent);
            }

            return base.GetValidatedString(value);
        }
    }
}
