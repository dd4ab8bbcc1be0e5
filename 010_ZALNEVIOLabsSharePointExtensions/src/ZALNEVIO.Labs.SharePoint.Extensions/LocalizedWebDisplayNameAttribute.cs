using System.Web.UI.WebControls.WebParts;
using ZALNEVIO.Labs.SharePoint.Extensions.Helper;

namespace ZALNEVIO.Labs.SharePoint.Extensions
{
    /// <summary>
    /// Display-name attribute whose text comes from a resource file and is looked up again every
    /// time DisplayName is read.
    /// </summary>
    public sealed class LocalizedWebDisplayNameAttribute : WebDisplayNameAttribute
    {
        private string _resourceFile;
        private string _resourceName;

        /// <summary>
        /// Creates a new instance of the <see cref="T:System.Web.UI.WebControls.WebParts.WebDisplayNameAttribute"/> class, and populates the <see cref="P:System.Web.UI.WebControls.WebParts.WebDisplayNameAttribute.DisplayName"/> property.
        /// </summary>
        /// <param name="displayName">The display name used when declaring a <see cref="T:System.Web.UI.WebControls.WebParts.WebPart"/> control.</param>
        /// <param name="resourceFile">The resource file containing the localized string.</param>
        public LocalizedWebDisplayNameAttribute(string displayName, string resourceFile) : base(displayName)
        {
            _resourceFile = resourceFile;
            // The displayName argument is the resource key; base(displayName) holds it only until
            // DisplayName is first read.
            _resourceName = displayName;
        }

        /// <summary>
        /// Overrides the base property with the same name to return the localized string.
        /// </summary>
        /// <value></value>
        public override string DisplayName
        {
            get
            {
                // Setting DisplayNameValue before calling the base getter is what makes the
                // localized string the returned value.
                DisplayNameValue = SPUtilityHelper.GetLocalizedString(_resourceName, _resourceFile);
                return base.DisplayName;
            }
        }
    }
}
