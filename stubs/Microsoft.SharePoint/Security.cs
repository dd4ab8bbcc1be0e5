// Stand-in for SharePoint 2010 (Microsoft.SharePoint.Security): the code access permission attribute; Mono does not enforce it.
using System;
using System.Security;
using System.Security.Permissions;

namespace Microsoft.SharePoint.Security
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class SharePointPermissionAttribute : CodeAccessSecurityAttribute
    {
        public SharePointPermissionAttribute(SecurityAction action) : base(action) { }
        public bool ObjectModel { get; set; }
        public override IPermission CreatePermission() { return null; }
    }
}
