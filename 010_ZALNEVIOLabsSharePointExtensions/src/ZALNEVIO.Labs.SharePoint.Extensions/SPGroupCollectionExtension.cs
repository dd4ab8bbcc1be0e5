using System;
using Microsoft.SharePoint;

namespace ZALNEVIO.Labs.SharePoint.Extensions
{
    public static class SPGroupCollectionExtension
    {
        /// <summary>
        /// Returns a <see cref="System.Boolean"/> indicating whether a group with
        /// a matching <paramref name="name"/> exists in the collection.
        /// </summary>
        /// <param name="groups"></param>
        /// <param name="name"></param>
        public static bool GroupExists(this SPGroupCollection groups, string name)
        {
            if (String.IsNullOrEmpty(name) || name.Length > 255 || groups == null || groups.Count == 0)
                return false;

            return groups.GetCollection(new string[] { name }).Count > 0;
        }
        /// <summary>
        /// Returns a <see cref="System.Boolean"/> indicating whether a group with
        /// a matching <paramref name="id"/> exists in the collection.
        /// </summary>
        /// <param name="groups"></param>
        /// <param name="id"></param>
        public static bool GroupExists(this SPGroupCollection groups, int id)
        {
            if (id < 0 || groups == null || groups.Count == 0)
                return false;

            return groups.GetCollection(new int[] { id }).Count > 0;
        }
    }
}
