namespace ZALNEVIO.Labs.ProjectRepository.WebParts.SPTreeWebPart.SPTreeWebPart
{
    public partial class SPTreeWebPartUserControl
    {
        protected global::System.Web.UI.WebControls.TreeView siteStructure;

        protected global::System.Web.UI.WebControls.HiddenField hfSiteTitle;

        protected global::System.Web.UI.WebControls.HiddenField hfSiteUrl;

        protected global::System.Web.UI.WebControls.Panel pnlShowSubSite;

        protected global::System.Web.UI.WebControls.Label lblShowSubSiteHeader;

        protected global::System.Web.UI.WebControls.Button btShowSubSitePanel;

        protected global::System.Web.UI.WebControls.Label lblShowSubSiteMessage;

        protected global::System.Web.UI.WebControls.Label lblError;

        protected global::System.Web.UI.WebControls.Panel pnlSubSite;

        protected global::System.Web.UI.WebControls.Label lblSubSiteHeader;

        protected global::System.Web.UI.WebControls.Label lblSubSiteError;

        protected global::System.Web.UI.WebControls.Label lblSubSiteName;

        protected global::System.Web.UI.WebControls.TextBox tbSubSiteName;

        protected global::System.Web.UI.WebControls.Label lblSubSiteNameError;

        protected global::System.Web.UI.WebControls.Label lblSubSiteUrl;

        protected global::System.Web.UI.WebControls.TextBox tbSubSiteUrl;

        protected global::System.Web.UI.WebControls.Label lblSubSiteUrlError;

        protected global::System.Web.UI.WebControls.Label lblSubSiteAuth;

        protected global::System.Web.UI.WebControls.RadioButton rbSubSiteAuthYes;

        protected global::System.Web.UI.WebControls.RadioButton rbSubSiteAuthNo;

        protected global::System.Web.UI.WebControls.Label lblSubSiteQuickStartBar;

        protected global::System.Web.UI.WebControls.RadioButton rbSubSiteQuickStartBarYes;

        protected global::System.Web.UI.WebControls.RadioButton rbSubSiteQuickStartBarNo;

        protected global::System.Web.UI.WebControls.Label lblSubSiteLinkBar;

        protected global::System.Web.UI.WebControls.RadioButton rbSubSiteLinkBarYes;

        protected global::System.Web.UI.WebControls.RadioButton rbSubSiteLinkBarNo;

        protected global::System.Web.UI.WebControls.Label lblSubSiteLanguage;

        protected global::System.Web.UI.WebControls.DropDownList ddlLanguage;

        protected global::System.Web.UI.WebControls.Button btCreateSubSiteOK;

        protected global::System.Web.UI.WebControls.Button btCreateSubSiteCancel;

        protected global::System.Web.UI.WebControls.Panel pnlUserGroups;

        protected global::System.Web.UI.WebControls.Label lblUserGroupsHeader;

        protected global::System.Web.UI.WebControls.Label lblPnlUserGroupsMessage;

        protected global::System.Web.UI.WebControls.Label lblPnlUserGroupsError;

        protected global::System.Web.UI.WebControls.Label lblInheritPermission;

        protected global::System.Web.UI.WebControls.Label lblGroups;

        protected global::System.Web.UI.WebControls.Label lblAuthorisation;

        protected global::System.Web.UI.WebControls.Label lblPeopleEditor;

        protected global::System.Web.UI.WebControls.Label lblPeopleEditorError;

        protected global::Microsoft.SharePoint.WebControls.PeopleEditor peopleEditor;

        protected global::System.Web.UI.WebControls.DropDownList ddlGroups;

        protected global::System.Web.UI.WebControls.Button btUserAuthorizationOk;

        protected global::System.Web.UI.WebControls.Button btUserAuthorizationCancel;
    }
}
