/*
 * Formats a user as its ID and name joined by the multi-column value delimiter.
 */
using Microsoft.SharePoint;

namespace ZALNEVIO.Labs.SharePoint.Extensions
{
    public static class SPUserExtension
    {
        public static string ToCamlCompareString(this SPUser spUser)
        {
            // A null user throws NullReferenceException here.
            return spUser.ID + SPFieldMultiColumnValue.Delimiter + spUser.Name;
        }
    }
}
