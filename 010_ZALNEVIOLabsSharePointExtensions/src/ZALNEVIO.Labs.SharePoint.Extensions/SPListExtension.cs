using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Microsoft.SharePoint;
using ZALNEVIO.Labs.SharePoint.Extensions.Helper;

namespace ZALNEVIO.Labs.SharePoint.Extensions
{
    /// <summary>
    /// Contains a set of custom extension methods to work with objects of type 
    /// <see cref="Microsoft.SharePoint.SPList"/>
    /// </summary>
    public static class SPListExtension
    {
        /// <summary>
        /// Adds the specified <paramref name="principal"/> as a new contributor.
        /// </summary>
        /// <param name="spList">The spList.</param>
        /// <param name="principal">The principal.</param>
        [System.CLSCompliant(false)]
        public static void AddContributor(this SPList spList, SPPrincipal principal)
        {
            // Binds the principal to the web's built-in Contributor role definition. spList is not
            // null-checked here, so a null list throws NullReferenceException.
            SPRoleDefinition roleDefinition = spList.ParentWeb.RoleDefinitions.GetByType(SPRoleType.Contributor);

            // The assignment is fully built before unsafe updates are enabled, so the flag is on
            // only for the Add call.
            SPRoleAssignment roleAssignment = new SPRoleAssignment(principal);
            roleAssignment.RoleDefinitionBindings.Add(roleDefinition);

            // Saved so the finally block restores the caller's value, true or false.
            bool backwardCheck = spList.ParentWeb.AllowUnsafeUpdates;
            spList.ParentWeb.AllowUnsafeUpdates = true;
            try
            {
                spList.RoleAssignments.Add(roleAssignment);
            }
            finally
            {
                spList.ParentWeb.AllowUnsafeUpdates = backwardCheck;
            }
        }
        /// <summary>
        /// Breaks the item's inheritance of permissions and permission levels from its parent.
        /// </summary>
        /// <param name="spList">The spList.</param>
        /// <param name="copyRoleAssignments">if set to <c>true</c> copy parent list's role assignments.</param>
        /// <param name="clearSubscopes">if set to <c>true</c> clear subscopes.</param>
        [System.CLSCompliant(false)]
        public static void UnsafeBreakRoleInheritance(this SPList spList, bool copyRoleAssignments, bool clearSubscopes)
        {
            // A null list is a no-op.
            if (spList != null)
            {
                bool backwardCheck = spList.ParentWeb.AllowUnsafeUpdates;
                spList.ParentWeb.AllowUnsafeUpdates = true;
                try
                {
                    spList.BreakRoleInheritance(copyRoleAssignments, clearSubscopes);
                }
                finally
                {
                    spList.ParentWeb.AllowUnsafeUpdates = backwardCheck;
                }
            }
        }
        /// <summary>
        /// Breaks the item's inheritance of permissions and permission levels from its parent.
        /// </summary>
        /// <param name="spList">The spList.</param>
        /// <param name="copyRoleAssignments">A Boolean value that specifies whether to copy the role assignments from the parent object as the starting point for the new role assignments on the object for which inheritance is broken. Specify true to copy the role assignments or, to remove all role assignments from the securable object, false.</param>
        [System.CLSCompliant(false)]
        public static void UnsafeBreakRoleInheritance(this SPList spList, bool copyRoleAssignments)
        {
            // A null list is a no-op.
            if (spList != null)
            {
                bool backwardCheck = spList.ParentWeb.AllowUnsafeUpdates;
                spList.ParentWeb.AllowUnsafeUpdates = true;

                spList.BreakRoleInheritance(copyRoleAssignments);

                spList.ParentWeb.AllowUnsafeUpdates = backwardCheck;
            }
        }

        #region Atomated methods to extract SPListItems by a specific field
        /// <summary>
        /// Finds all the items that the <paramref name="spFieldId"/> has the same <paramref name="value"/> as the given parameter.
        /// </summary>
        /// <param name="spList">The spList.</param>
        /// <param name="spFieldId">The sp field id.</param>
        /// <param name="value">The value.</param>
        [System.CLSCompliant(false)]
        public static IEnumerable<SPListItem> FindItems(this SPList spList, Guid spFieldId, string value)
        {
            // Defaults to case-insensitive matching.
            return FindItems(spList, spFieldId, value, false);
        }
        /// <summary>
        /// Finds all the items that the <paramref name="spFieldId"/> has the same <paramref name="value"/> as the given parameter.
        /// </summary>
        /// <param name="spList">The spList.</param>
        /// <param name="spFieldId">The sp field id.</param>
        /// <param name="value">The value.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> item name search and given parameter is case sensitive.</param>
        [System.CLSCompliant(false)]
        public static IEnumerable<SPListItem> FindItems(this SPList spList, Guid spFieldId, string value, bool isCaseSensitive)
        {
            // Matching is done in memory, item by item, over all of spList.Items rather than
            // through a filtered query, so every item is loaded.
            List<SPListItem> retVal = new List<SPListItem>();

            SPListItemCollection items = spList.Items;
            if (items != null)
            {
                StringComparison sc;
                // Both options are ordinal, so culture rules play no part. For example, "abc"
                // matches "ABC" only when isCaseSensitive is false.
                if (isCaseSensitive) { sc = StringComparison.Ordinal; } else { sc = StringComparison.OrdinalIgnoreCase; }
                foreach (SPListItem item in items)
                {
                    // Items with no value in the field are skipped and never match.
                    if (item[spFieldId] != null)
                    {
                        string itemValue = null;

                        // This is an exact type test. Strings are used as they are. Any other
                        // value is converted with the invariant culture, so 1.5 becomes "1.5"
                        // whatever the server locale.
                        if (item[spFieldId].GetType() == typeof(string))
                        {
                            itemValue = (string)item[spFieldId];
                        }
                        else
                        {
                            object t = item[spFieldId];
                            itemValue = Convert.ToString(t, CultureInfo.InvariantCulture);
                        }

                        if (string.Compare(itemValue, value, sc) == 0)
                        {
                            retVal.Add(item);
                        }
                    }
                }
            }
            // Returns an empty list, never null, when nothing matches.
            return retVal;
        }
        /// <summary>
        /// Finds all the items that the field with <paramref name="spFieldName"/> has the same <paramref name="value"/> as the given parameter.
        /// </summary>
        /// <param name="spList">The spList.</param>
        /// <param name="spFieldName">Name of the sp field.</param>
        /// <param name="value">The value.</param>
        [System.CLSCompliant(false)]
        public static IEnumerable<SPListItem> FindItems(this SPList spList, string spFieldName, string value)
        {
            // Defaults to case-insensitive matching.
            return FindItems(spList, spFieldName, value, false);
        }

        /// <summary>
        /// Finds all the items that the field with <paramref name="spFieldName"/> has the same <paramref name="value"/> as the given parameter.
        /// If the field cannot be found <see cref="System.ArgumentException"/> will be thrown.
        /// </summary>
        /// <param name="spList">The spList.</param>
        /// <param name="spFieldName">Name of the sp field.</param>
        /// <param name="value">The value.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> item name search and given parameter is case sensitive.</param>
        [System.CLSCompliant(false)]
        public static IEnumerable<SPListItem> FindItems(this SPList spList, string spFieldName, string value, bool isCaseSensitive)
        {
            // Checked up front so that a missing field surfaces as an ArgumentException naming
            // spFieldName.
            if (!spList.Fields.ContainsField(spFieldName))
            {
                throw new ArgumentException("Field cannot be found", "spFieldName");
            }

            // Resolves the name to the field's Id and delegates to the Guid overload.
            SPField field = spList.Fields.GetField(spFieldName);
            return FindItems(spList, field.Id, value, isCaseSensitive);
        }

        /// <summary>
        /// Finds all the items that the <paramref name="spField"/> has the same <paramref name="value"/> as the given parameter.
        /// </summary>
        /// <param name="spList">The spList.</param>
        /// <param name="spField">The sp field.</param>
        /// <param name="value">The value.</param>
        [System.CLSCompliant(false)]
        public static IEnumerable<SPListItem> FindItems(this SPList spList, SPField spField, string value)
        {
            // Defaults to case-insensitive matching.
            return FindItems(spList, spField, value, false);
        }
        /// <summary>
        /// Finds all the items that the <paramref name="spField"/> has the same <paramref name="value"/> as the given parameter.
        /// </summary>
        /// <param name="spList">The spList.</param>
        /// <param name="spField">The sp field.</param>
        /// <param name="value">The value.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> item name search and given parameter is case sensitive.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="spField"/> is null</exception>
        [System.CLSCompliant(false)]
        public static IEnumerable<SPListItem> FindItems(this SPList spList, SPField spField, string value, bool isCaseSensitive)
        {
            // Only spField is checked; a null spList fails later, when its Items are read.
            if (spField == null) throw new ArgumentNullException("spField");

            return FindItems(spList, spField.Id, value, isCaseSensitive);
        }
        #endregion

        #region Items Extractors

        /// <summary>
        /// Copies every item into a List so the result can be enumerated repeatedly. Returns an
        /// empty list when Items is null.
        /// </summary>
        public static IEnumerable<SPListItem> GetItemsAsIEnumerable(this SPList spList)
        {
            List<SPListItem> retVal = new List<SPListItem>();
            if (spList.Items != null)
            {
                foreach (SPListItem item in spList.Items)
                {
                    retVal.Add(item);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns an instance of <see cref="Microsoft.SharePoint.SPListItemCollection"/> contianing all the items 
        /// created by <paramref name="spUser"/>.
        /// </summary>
        /// <param name="spList"></param>
        /// <param name="spUser">The created by SPuser.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="spUser"/> is null.</exception>
        [System.CLSCompliant(false)]
        public static SPListItemCollection GetItemsCreatedByUser(this SPList spList, SPUser spUser)
        {
            // A null user is rejected before any query is built.
            if (spUser == null) throw new ArgumentNullException("spUser");

            SPListItemCollection retVal = null;
            SPQuery query = new SPQuery();
            StringBuilder camlString = new StringBuilder(string.Empty);

            // CAML filter on the created-by field. LookupId="True" compares the lookup's numeric
            // ID instead of its text, so user ID 7 gives <Value Type="Lookup">7</Value>.
            camlString.Append("<Where>");
            camlString.Append("   <Eq>");
            camlString.Append("       <FieldRef ID=\"" + SPListHelper.CreatedByFieldGuid + "\" LookupId=\"True\" />");
            camlString.Append("       <Value Type=\"Lookup\">" + spUser.ID + "</Value>");
            camlString.Append("   </Eq>");
            camlString.Append("</Where>");

            // Only Query is set, so view fields and row limit stay at their SPQuery defaults.
            query.Query = camlString.ToString();

            // Unlike FindItems, the filtering here is done by GetItems through the query, not in
            // memory.
            retVal = spList.GetItems(query);
            return retVal;
        }
        #endregion


        /// <summary>
        /// Updates this list with an unsafe update.
        /// </summary>
        /// <param name="spList">The spList.</param>
        [System.CLSCompliant(false)]
        public static void UnsafeUpdate(this SPList spList)
        {
            // A null list is a no-op. The web's previous flag value is restored even if Update
            // throws.
            if (spList != null)
            {
                bool safeCheck = spList.ParentWeb.AllowUnsafeUpdates;

                spList.ParentWeb.AllowUnsafeUpdates = true;
                try
                {
                    spList.Update();
                }
                finally
                {
                    spList.ParentWeb.AllowUnsafeUpdates = safeCheck;
                }
            }
        }
    }
}
