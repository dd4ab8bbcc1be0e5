using System;
using Microsoft.SharePoint;

namespace ZALNEVIO.Labs.SharePoint.Extensions
{
    /// <summary>
    /// Represents and extension to <see cref="Microsoft.SharePoint.SPAlert"/> class.
    /// </summary>
    public static class SPAlertExtension
    {
        /// <summary>
        /// Updates this alert within a collection while allowing unsafe updates.
        /// </summary>
        /// <param name="spAlert">The spAlert.</param>
        /// <param name="sendEMail">A Boolean value that specifies whether to send e-mail to send the changes made in this alert, such as deletion or time change.</param>
        [CLSCompliant(false)]
        public static void UnsafeUpdate(this SPAlert spAlert, bool sendEMail)
        {
            // A null alert, or an alert with no list, is ignored. The flag is toggled on the
            // list's parent web.
            if (spAlert != null && spAlert.List != null)
            {
                // The caller's setting is saved so the finally block restores it even if Update
                // throws.
                bool unsafeUpdate = spAlert.List.ParentWeb.AllowUnsafeUpdates;
                spAlert.List.ParentWeb.AllowUnsafeUpdates = true;
                try
                {
                    spAlert.Update(sendEMail);
                }
                finally
                {
                    spAlert.List.ParentWeb.AllowUnsafeUpdates = unsafeUpdate;
                }
            }
        }
    }
}
