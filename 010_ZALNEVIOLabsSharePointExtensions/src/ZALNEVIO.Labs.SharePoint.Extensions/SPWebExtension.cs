using System.Linq;
using Microsoft.SharePoint;
using System;

namespace ZALNEVIO.Labs.SharePoint.Extensions
{
    /// <summary>
    /// Extension methods for SPWeb.
    /// </summary>
    public static class SPWebExtension
    {
        /// <summary>
        /// Returns <see cref="System.Boolean"/>, indicating whether the SPWeb contains a list with the specified GUID.
        /// </summary>
        /// <param name="listID"></param>
        [System.CLSCompliant(false)]
        public static bool ContainsList(this SPWeb website, Guid listID)
        {
            bool retVal = false;
            // Fresh SPSite and SPWeb objects are opened from the web's URL and ID, so the check
            // runs against the site returned by GetElevatedSite. Each object is disposed by its
            // using block.
            using (SPSite liveSite = new SPSite(website.Url))
            {
                using (SPSite elevatedSite = liveSite.GetElevatedSite())
                {
                    using (SPWeb elevatedWeb = elevatedSite.OpenWeb(website.ID))
                    {
                        try
                        {
                            // Lists[Guid] throws SPException rather than returning null when no
                            // list has the ID. Only the error code tested below is turned into
                            // false.
                            SPList list = elevatedWeb.Lists[listID];
                            if (list != null)
                            {
                                retVal = true;
                            }
                        }
                        catch (SPException exp)
                        {
                            // Error code raised where the list is not found.
                            if (exp.ErrorCode != -2130575322)
                            {
                                throw;
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Gets the list by it's internal name by iterating through each list found in the current web.
        /// Returns the first instance of <see cref="Microsoft.SharePoint.SPList"/> if the iteration finds a list with RootDirectory
        /// name equal to <paramref name="internalName"/>. If no list with the parameter value is found, null will be returned.
        /// </summary>
        [System.CLSCompliant(false)]
        public static SPList GetListByInternalName(this SPWeb website, string internalName)
        {
            // Compares RootFolder.Name, the list's URL folder name, with ordinal case-sensitive
            // equality. Every list is enumerated, and the first match in collection order wins.
            return website.Lists.Cast<SPList>()
                    .FirstOrDefault(l => l.RootFolder.Name == internalName);
        }

        /// <summary>
        /// Updates this <see cref="Microsoft.SharePoint.SPWeb"/> instance without
        /// considering security restrictions.
        /// </summary>
        [System.CLSCompliant(false)]
        public static void UnsafeUpdate(this SPWeb website)
        {
            if (website != null)
            {
                // A null web is a no-op. The caller's flag value is restored in finally even if
                // Update throws.
                bool backwardCheck = website.AllowUnsafeUpdates;

                website.AllowUnsafeUpdates = true;
                try
                {
                    website.Update();
                }
                finally
                {
                    website.AllowUnsafeUpdates = backwardCheck;
                }
            }
        }

        /// <summary>
        /// Returns a <see cref="System.Boolean"/> value indicating whether the current web contains a site group with the given <paramref name="name"/>.
        /// </summary>
        /// <param name="name"></param>
        [System.CLSCompliant(false)]
        public static bool ContainsSiteGroup(this SPWeb website, string name)
        {
            bool retVal = false;
            // A null web, or a null or empty name, returns false without a lookup.
            if (website != null && !string.IsNullOrEmpty(name))
            {
                try
                {
                    // The indexer throws rather than returning null. An SPException with the error
                    // code below leaves false; any other error is rethrown.
                    SPGroup group = website.SiteGroups[name];
                    retVal = true;
                }
                catch (SPException exp)
                {
                    if (exp.ErrorCode != -2146232832)
                    {
                        throw;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Adds the property to SpWeb property bag. 
        /// </summary>
        /// <param name="web">The web.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <remarks>This medhod can be used to store small values to property bags as it is a high cost operation.</remarks>
        public static void AddProperty(this SPWeb web, string key, string value)
        {
            // The key is written to both Properties and AllProperties, then both are saved:
            // web.Update persists AllProperties, and Properties.Update persists Properties. A null
            // web throws before the flag is touched.
            bool backwardCheck = web.AllowUnsafeUpdates;
            web.AllowUnsafeUpdates = true;
            try
            {
                web.Properties[key] = value;
                web.AllProperties[key] = value;
                web.Update();
                web.Properties.Update();
            }
            finally
            {
                web.AllowUnsafeUpdates = backwardCheck;
            }
        }


        /// <summary>
        /// Removes the property from SpWeb property bag.
        /// </summary>
        /// <param name="web">The web.</param>
        /// <param name="key">The key.</param>
        /// <remarks>This medhod can be used to remove vaues from property bag as it is a high cost operation.</remarks>
        public static void RemoveProperty(this SPWeb web, string key)
        {
            bool backwardCheck = web.AllowUnsafeUpdates;
            web.AllowUnsafeUpdates = true;
            try
            {
                // Mirrors AddProperty. The key is removed from AllProperties and set to null in
                // Properties, then both bags are saved.
                web.AllProperties.Remove(key);
                web.Properties[key] = null;
                web.Update();
                web.Properties.Update();
            }
            finally
            {
                web.AllowUnsafeUpdates = backwardCheck;
            }
        }


        /// <summary>
        /// Gets the property value for a given key from the web.Properties. It's important to update the property value after modifying them.
        /// </summary>
        /// <param name="web">The current web.</param>
        /// <param name="key">The key to the collection.</param>
        /// <returns>Returns property value for given key if web.Properties containes such key. Otehrwise, null is returned.</returns>
        /// <remarks>
        /// It's important to deallocate SPSite and SPWeb instances if any of these are created upon operation. 
        /// Use below code:
        /// <code>
        /// using(SPSite site = new SPSite(url)){
        ///     using(SPWeb web = site.OpenWeb()){
        ///         //Code to get property value
        ///     }
        /// }
        /// </code>
        /// </remarks>
        public static string GetPropertyValue(this SPWeb web, string key)
        {
            string retVal = null;
            // Reads only AllProperties and returns null when the key is absent. A key that is
            // present with a null value throws NullReferenceException at ToString.
            if (web.AllProperties.ContainsKey(key))
            {
                retVal = web.AllProperties[key].ToString();
            }
            return retVal;
        }
    }
}
