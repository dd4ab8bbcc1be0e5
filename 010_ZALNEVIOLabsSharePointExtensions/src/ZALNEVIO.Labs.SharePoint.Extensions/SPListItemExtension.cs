using System;
using Microsoft.SharePoint;

namespace ZALNEVIO.Labs.SharePoint.Extensions
{
    /// <summary>
    /// Contains a set of custom extension methods to work with objects of type 
    /// <see cref="Microsoft.SharePoint.SPListItem"/>
    /// </summary>
    public static class SPListItemExtension
    {
        /// <summary>
        /// Breaks the item's inheritance of permissions and permission levels from its parent.
        /// </summary>
        /// <param name="spListItem">The spListItem.</param>
        /// <param name="copyRoleAssignments">if set to <c>true</c> copy role assignments from the parent object as the starting point for the new role assignments on the object for which inheritance is broken; false, to remove all role assignments.</param>
        /// <param name="clearSubscopes">if set to <c>true</c> remove or not the inheritance from parents.</param>
        [System.CLSCompliant(false)]
        public static void UnsafeBreakRoleInheritance(this SPListItem spListItem, bool copyRoleAssignments, bool clearSubscopes)
        {
            // A null item is a no-op. The flag is toggled on the web that owns the item's parent
            // list.
            if (spListItem != null)
            {
                bool backwardCheck = spListItem.ParentList.ParentWeb.AllowUnsafeUpdates;
                spListItem.ParentList.ParentWeb.AllowUnsafeUpdates = true;

                spListItem.BreakRoleInheritance(copyRoleAssignments, clearSubscopes);

                spListItem.ParentList.ParentWeb.AllowUnsafeUpdates = backwardCheck;
            }
        }
        /// <summary>
        /// Breaks the item's inheritance of permissions and permission levels from its parent.
        /// </summary>
        /// <param name="spListItem">The spListItem.</param>
        /// <param name="copyRoleAssignments">if set to <c>true</c> copy role assignments from the parent object as the starting point for the new role assignments on the object for which inheritance is broken; false, to remove all role assignments.</param>
        [System.CLSCompliant(false)]
        public static void UnsafeBreakRoleInheritance(this SPListItem spListItem, bool copyRoleAssignments)
        {
            // A null item is a no-op.
            if (spListItem != null)
            {
                bool backwardCheck = spListItem.ParentList.ParentWeb.AllowUnsafeUpdates;
                spListItem.ParentList.ParentWeb.AllowUnsafeUpdates = true;

                spListItem.BreakRoleInheritance(copyRoleAssignments);

                spListItem.ParentList.ParentWeb.AllowUnsafeUpdates = backwardCheck;
            }
        }
        /// <summary>
        /// Resets the object's role inheritance so that the object no longer directly assigns its permissions, inherits permissions from its parent, and is listed under its parent's administrative pages.
        /// </summary>
        /// <param name="spListItem">The spListItem.</param>
        [System.CLSCompliant(false)]
        public static void UnsafeResetRoleInheritance(this SPListItem spListItem)
        {
            // A null item is a no-op. Otherwise the item goes back to inheriting permissions from
            // its parent.
            if (spListItem != null)
            {
                bool backwardCheck = spListItem.ParentList.ParentWeb.AllowUnsafeUpdates;
                spListItem.ParentList.ParentWeb.AllowUnsafeUpdates = true;

                spListItem.ResetRoleInheritance();

                spListItem.ParentList.ParentWeb.AllowUnsafeUpdates = backwardCheck;
            }
        }
        /// <summary>
        /// Unsafely save the changes to the database with incrementing the file version if versioning is enabled. 
        /// An unsafe update can be used to update a list of the base types Events or Tasks, add or update a user-defined property in a dictionary, 
        /// and perform a non-SafeMode Web Part update. Unsafe updates are stricter about object integrity, and many operations that succeed in an 
        /// unsafe update may throw exceptions in a safe update. Unsafe updates also bypass many normal security restrictions.
        /// </summary>
        /// <param name="spListItem">The spListItem.</param>
        [System.CLSCompliant(false)]
        public static void UnsafeUpdate(this SPListItem spListItem)
        {
            // Every link from item to web is checked, so an item without a parent list or web is
            // skipped rather than throwing.
            if (spListItem != null && spListItem.ParentList != null && spListItem.ParentList.ParentWeb != null)
            {
                // Restored in finally so that a caller who had unsafe updates off still has them
                // off after an exception.
                bool backwardCheck = spListItem.ParentList.ParentWeb.AllowUnsafeUpdates;
                spListItem.ParentList.ParentWeb.AllowUnsafeUpdates = true;
                try
                {
                    spListItem.Update();
                }
                finally
                {
                    spListItem.ParentList.ParentWeb.AllowUnsafeUpdates = backwardCheck;
                }
            }
        }
        /// <summary>
        /// Unsafely save the changes to the database without incrementing the file version (if versioning is enabled). 
        /// </summary>
        /// <param name="spListItem">The spListItem.</param>
        [System.CLSCompliant(false)]
        public static void UnsafeSystemUpdate(this SPListItem spListItem)
        {
            // Same guard and restore as UnsafeUpdate; SystemUpdate saves without creating a new
            // version.
            if (spListItem != null && spListItem.ParentList != null && spListItem.ParentList.ParentWeb != null)
            {
                bool backwardCheck = spListItem.ParentList.ParentWeb.AllowUnsafeUpdates;
                spListItem.ParentList.ParentWeb.AllowUnsafeUpdates = true;
                try
                {
                    spListItem.SystemUpdate();
                }
                finally
                {
                    spListItem.ParentList.ParentWeb.AllowUnsafeUpdates = backwardCheck;
                }
            }
        }
        /// <summary>
        /// Returns the <see cref="Microsoft.SharePoint.SPUser"/> that created the item.
        /// </summary>
        /// <param name="spListItem"></param>
        [System.CLSCompliant(false)]
        public static SPUser GetItemAuthor(this SPListItem spListItem)
        {
            // Returns null for a null item or an item without a parent list.
            Microsoft.SharePoint.SPUser user = null;
            if (spListItem != null && spListItem.ParentList != null)
            {
                // Author is read as text of the form "id;#name", so "12;#Display Name" gives 12.
                // Without ";#", IndexOf returns -1 and Substring throws
                // ArgumentOutOfRangeException; a null Author throws NullReferenceException.
                var s = spListItem["Author"].ToString();
                int authorId = Convert.ToInt32(s.Substring(0, s.IndexOf(";#")));

                // Looked up by that numeric ID in the web's AllUsers collection.
                user = spListItem.ParentList.ParentWeb.AllUsers.GetByID(authorId);
            }
            return user;
        }

    }
}
