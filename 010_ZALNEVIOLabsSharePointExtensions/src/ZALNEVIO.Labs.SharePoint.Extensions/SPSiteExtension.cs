using Microsoft.SharePoint;

namespace ZALNEVIO.Labs.SharePoint.Extensions
{
    public static class SPSiteExtension
    {
        /// <summary>
        /// Gets a new instance of <see cref="Microsoft.SharePoint.SPSite"/> opened with the system account's token.
        /// </summary>
        /// <param name="siteCollection"></param>
        [System.CLSCompliant(false)]
        public static SPSite GetElevatedSite(this SPSite siteCollection)
        {
            SPUserToken sysToken = GetSystemToken(siteCollection);

            return new SPSite(siteCollection.ID, sysToken);
        }

        private static SPUserToken GetSystemToken(SPSite siteCollection)
        {
            siteCollection.CatchAccessDeniedException = false;
            try
            {
                // If the user does not have permission on the requested resource, this method will be thrown
                return siteCollection.SystemAccount.UserToken;
            }
            catch (System.UnauthorizedAccessException)
            {
                // This would not fail but may give the current logged in user no permission.
                SPUserToken sysToken = null;
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    using (SPSite newElevatedSite = new SPSite(siteCollection.ID))
                    {
                        sysToken = newElevatedSite.SystemAccount.UserToken;
                    }
                });
                return sysToken;
            }
        }
    }
}
