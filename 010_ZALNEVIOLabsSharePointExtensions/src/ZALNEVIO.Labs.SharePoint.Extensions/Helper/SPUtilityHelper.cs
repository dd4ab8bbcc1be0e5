using System.Globalization;
using Microsoft.SharePoint.Utilities;

namespace ZALNEVIO.Labs.SharePoint.Extensions.Helper
{
    public static class SPUtilityHelper
    {
        /// <summary>
        /// Get localized string from string resource file.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <param name="resourceFile">The resource file.</param>
        /// <returns></returns>
        public static string GetLocalizedString(string resourceName, string resourceFile)
        {
            if (string.IsNullOrEmpty(resourceName) || string.IsNullOrEmpty(resourceFile)) { return string.Empty; }

            string resourceValue = string.Format("$Resources:{0}", resourceName);

            return SPUtility.GetLocalizedString(resourceValue, resourceFile, (uint)CultureInfo.CurrentUICulture.LCID);
        }
    }
}
