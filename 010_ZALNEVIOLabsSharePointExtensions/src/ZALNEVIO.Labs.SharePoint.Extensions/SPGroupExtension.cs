using Microsoft.SharePoint;

namespace ZALNEVIO.Labs.SharePoint.Extensions
{
    public static class SPGroupExtension
    {
        /// <summary>
        /// Returns a <see cref="System.Boolean"/> value indicatign whether a particular user is in the collection.
        /// </summary>
        /// <param name="spGroup"></param>
        /// <param name="user"></param>
        [System.CLSCompliant(false)]
        public static bool ContainsUser(this SPGroup spGroup, SPUser user)
        {
            bool retVal = false;
            if (spGroup != null && user != null)
            {
                try
                {
                    SPUser tempUser = spGroup.Users.GetByID(user.ID);
                    retVal = true;
                }
                catch (SPException exp)
                {
                    //This error code occures when a user is not in the current group.
                    if (exp.ErrorCode != -2146232832)
                    {
                        throw;
                    }
                }
            }
            return retVal;
        }
    }
}
