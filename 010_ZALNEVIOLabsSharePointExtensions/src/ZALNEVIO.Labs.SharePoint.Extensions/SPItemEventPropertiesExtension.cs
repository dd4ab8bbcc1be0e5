using System;
using System.Globalization;
using Microsoft.SharePoint;

namespace ZALNEVIO.Labs.SharePoint.Extensions
{
    public static class SPItemEventPropertiesExtension
    {
        /// <summary>
        /// Gets the after property. If a field is a read only field this method returns null.
        /// </summary>
        /// <param name="spItemEventProperties">The spItemEventProperties.</param>
        /// <param name="fieldID">The field ID.</param>
        /// <returns>String representing the property value or null.</returns>
        [System.CLSCompliant(false)]
        public static string GetAfterProperty(this SPItemEventProperties spItemEventProperties, Guid fieldID)
        {
            string retVal = null;
            SPList list = spItemEventProperties.List;

            if (list != null)
            {
                using (SPSite site = new SPSite(list.ParentWeb.Url))
                {
                    using (SPSite elevatedSite = site.GetElevatedSite())
                    {
                        using (SPWeb elevatedWeb = elevatedSite.OpenWeb(list.ParentWeb.ID))
                        {
                            SPList elevatedList = elevatedWeb.Lists[list.ID];
                            if (elevatedList.Fields.Contains(fieldID))
                            {
                                SPField field = elevatedList.Fields[fieldID];

                                string fieldInternalName = field.InternalName;
                                retVal = spItemEventProperties.AfterProperties[fieldInternalName] as string;
                            }
                        }
                    }
                }
            }

            return retVal;
        }
        /// <summary>
        /// Sets the after property. Setting a read only field will throw a SPException.
        /// If the field cannot be found an <see cref="ArgumentException"/> is thrown.
        /// </summary>
        /// <param name="spItemEventProperties">The spItemEventProperties.</param>
        /// <param name="fieldID">The field ID.</param>
        /// <param name="value">The value.</param>
        [System.CLSCompliant(false)]
        public static void SetAfterProperty(this SPItemEventProperties spItemEventProperties, Guid fieldID, string value)
        {
            SPList list = spItemEventProperties.List;

            if (list != null)
            {
                using (SPSite site = new SPSite(list.ParentWeb.Url))
                {
                    using (SPSite elevatedSite = site.GetElevatedSite())
                    {
                        using (SPWeb elevatedWeb = elevatedSite.OpenWeb(list.ParentWeb.ID))
                        {
                            SPList elevatedList = elevatedWeb.Lists[list.ID];
                            if (elevatedList.Fields.Contains(fieldID))
                            {
                                SPField field = elevatedList.Fields[fieldID];

                                string fieldInternalName = field.InternalName;
                                spItemEventProperties.AfterProperties[fieldInternalName] = value;
                            }
                            else
                            {
                                throw new ArgumentException("Field with GUID \"" + fieldID.ToString("D", CultureInfo.InvariantCulture) + "\" not found.", "fieldID");
                            }
                        }
                    }
                }
            }
        }
    }
}
