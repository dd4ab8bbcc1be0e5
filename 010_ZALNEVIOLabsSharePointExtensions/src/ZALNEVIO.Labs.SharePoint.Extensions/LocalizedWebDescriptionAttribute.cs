using System.Web.UI.WebControls.WebParts;
using ZALNEVIO.Labs.SharePoint.Extensions.Helper;

namespace ZALNEVIO.Labs.SharePoint.Extensions
{
    /// <summary>
    /// Description attribute whose text comes from a resource file and is looked up again every
    /// time Description is read.
    /// </summary>
    public sealed class LocalizedWebDescriptionAttribute : WebDescriptionAttribute
    {
        private string _resourceFile;
        private string _resourceName;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:WebDescriptionAttribute"/> class using the specified description.
        /// </summary>
        /// <param name="description">The description for the Web Parts control.</param>
        /// <param name="resourceFile">The resource file containing the localized string.</param>
        public LocalizedWebDescriptionAttribute(string description, string resourceFile) : base(description)
        {
            _resourceFile = resourceFile;
            // The description argument is used as the resource key, not as the displayed text.
            _resourceName = description;
        }

        /// <summary>
        /// Overrides the base property with the same name to return the localized string.
        /// </summary>
        public override string Description
        {
            get
            {
                // Setting DescriptionValue first is what makes base.Description return the
                // localized string.
                DescriptionValue = SPUtilityHelper.GetLocalizedString(_resourceName, _resourceFile);
                return base.Description;
            }
        }

    }
}
