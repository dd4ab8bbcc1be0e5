using System.ComponentModel;
using ZALNEVIO.Labs.SharePoint.Extensions.Helper;

namespace ZALNEVIO.Labs.SharePoint.Extensions
{
    public sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        private string _resourceFile = string.Empty;

        /// <summary>
        /// Gets or sets the name of the category.
        /// </summary>
        /// <param name="category">The name of the category.</param>
        /// <param name="resourceFile">The resource file containing the localized string.</param>
        public LocalizedCategoryAttribute(string category, string resourceFile) : base(category)
        {
            _resourceFile = resourceFile;
        }

        protected override string GetLocalizedString(string value)
        {
            return SPUtilityHelper.GetLocalizedString(value, _resourceFile);
        }
    }
}
