/*
 * Builds a TreeView of the current SharePoint web and all of its subwebs. For the web picked in
 * the tree, it lists that web's groups with their role bindings and members, lets people be added
 * to one of those groups, and lets a new subsite be created beneath it. On the first request the
 * tree is bound once; on every request SelectedNodeShowPanel resolves the chosen web again and
 * stores its title and URL in hfSiteTitle and hfSiteUrl, which the create-subsite code later
 * reads. Most SharePoint reads run under elevated privileges through SPSite and SPWeb objects
 * opened and disposed inside using blocks. After a subsite is created, the tree is rebuilt and the
 * panels are refreshed so the new web appears.
 */
using System;
using ZALNEVIO.Labs.SharePoint.Logger;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.WebPartPages;
using System.Security;
using Microsoft.SharePoint.Administration;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Web.UI.WebControls;
using ZALNEVIO.Labs.SharePoint.Extensions;
using ZALNEVIO.Labs.SharePoint.Extensions.Helper;


namespace ZALNEVIO.Labs.ProjectRepository.WebParts.SPTreeWebPart.SPTreeWebPart
{
    public partial class SPTreeWebPartUserControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Resource file name passed with every key to SPUtilityHelper.GetLocalizedString; all
        /// label and button text in this control is looked up against it.
        /// </summary>
        public const string RESOURCES_FILE = "ZALNEVIO.Labs.ProjectRepository.WebParts.SPTreeWebPart";
        
        public SPTreeWebPart WebPartControl { get; set; }

        private static SPLogger logger = new SPLogger();

        /// <summary>
        /// HTML line break appended into label text; labels render it as markup, which is why
        /// group, role and user names placed next to it are HTML-encoded.
        /// </summary>
        private static string br = "<br />";

        /// <summary>
        /// Template name used as the key into the per-language template collection in
        /// CreateSubSite; every subsite created here uses this one template.
        /// </summary>
        private static string webTemplate = "STS#0";

        /// <summary>
        /// Event handlers for button clicks run after Page_Load, so the panel setup done here is
        /// the baseline that a clicked button then changes, for example by hiding panels or writing
        /// messages.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Only the first request binds the tree; postbacks do not rebind it here, so a new
                // subsite appears only through the explicit rebuild in btCreateSubSiteOK_Click.
                siteStructure_Init(sender, e);
                SelectedNodeShowPanel(sender, e);
            }
            else
            {
                // Restores visibility that ShowSubSitePanel may have switched off on the previous
                // request; a handler running later in this request can hide these panels again.
                pnlShowSubSite.Visible = true;
                PnlShowSubSiteSetControls(true);
                pnlUserGroups.Visible = true;

                SelectedNodeShowPanel(sender, e);
            }
        }


        /// <summary>
        /// Rebuilds the whole tree: one root node for the current web, then every subweb added
        /// beneath it by the recursive addWebs. It is raised by DataBind on first load and called
        /// directly after a subsite is created.
        /// </summary>
        protected void siteStructure_DataBinding(object sender, EventArgs e)
        {
            //clear TreeView and dispose
            siteStructure.Nodes.Clear();
            siteStructure.Dispose();

            // create TreeView
            TreeNode siteStructureRoot;

            using (SPSite site = new SPSite(SPContext.Current.Web.Url))
            {
                using (SPSite elevatedSite = site.GetElevatedSite())
                {
                    using (SPWeb elevatedWeb = elevatedSite.OpenWeb(SPContext.Current.Web.ID))
                    {
                        // The root link is built from the web application's Intranet-zone response
                        // URI joined with the web's server-relative path.
                        string responseUri = SPContext.Current.Site.WebApplication
                                                .GetResponseUri(SPUrlZone.Intranet).AbsoluteUri;
                        string url = responseUri + elevatedWeb.ServerRelativeUrl;


                        // Because this node carries a URL, clicking it follows the link in the
                        // same window instead of posting back as a selection.
                        siteStructureRoot = new TreeNode(elevatedWeb.Title, null, null, url, "_self");
                        siteStructure.Nodes.Add(siteStructureRoot);

                        // Each SPWeb returned by the Webs enumeration is disposed once its whole
                        // subtree has been added.
                        foreach (SPWeb subWebSite in elevatedWeb.Webs)
                        {
                            addWebs(subWebSite, siteStructureRoot);
                            subWebSite.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calling DataBind here raises siteStructure_DataBinding, which builds the nodes;
        /// Page_Load calls this only when the page is not a postback.
        /// </summary>
        protected void siteStructure_Init(object sender, EventArgs e)
        {
            // on page initialize

            siteStructure.DataBind();
        }

        /// <summary>
        /// Depth-first build: adds a selectable node for the web under parentNode, then recurses
        /// into each child web and disposes that child once its subtree exists. The web's GUID is
        /// stored as the node value so SelectedNodeShowPanel can find the web again. The web passed
        /// in is disposed by the caller.
        /// </summary>
        private void addWebs(SPWeb web, TreeNode parentNode)
        {
            TreeNode newnode = new TreeNode();

            newnode.Text = web.Title;
            newnode.Value = web.ID.ToString();

            newnode.SelectAction = TreeNodeSelectAction.Select;

            parentNode.ChildNodes.Add(newnode);
            // Reassigning the parameter makes the new node the parent for the recursive calls
            // below.
            parentNode = newnode;

            foreach (SPWeb subWebSite in web.Webs)
            {
                addWebs(subWebSite, parentNode);
                subWebSite.Dispose();
            }
        }

        /// <summary>
        /// Resolves the target web from the tree selection: no selection or the root both mean the
        /// current web, and any other node is matched by GUID. It writes that web's title and URL
        /// into the hidden fields, then refreshes the headers, the inheritance label, the group
        /// listing and the group dropdown for it. It runs on every load, so messages from the
        /// previous request are cleared here.
        /// </summary>
        protected void SelectedNodeShowPanel(object sender, EventArgs e)
        {
            string siteTitle = string.Empty;

            TreeNode currentNode = siteStructure.SelectedNode;


            if (currentNode == null)
            {
                siteTitle = SPContext.Current.Web.Title;

            }
            else
            {
                // A node without a parent is the root, which stands for the current web.
                if (currentNode.Parent == null)
                {
                    siteTitle = SPContext.Current.Web.Title;
                }
                else
                {
                    siteTitle = currentNode.Text;
                }
            }

            lblShowSubSiteHeader.Text = SPUtilityHelper.GetLocalizedString("SUBSITE", RESOURCES_FILE) 
                + " " + SPUtilityHelper.GetLocalizedString("IN", RESOURCES_FILE)
                + " " + SPUtilityHelper.GetLocalizedString("SHAREPOINT_WEBSITE", RESOURCES_FILE)
                + " " + siteTitle + " ";


            PnlShowSubSiteSetControls(true);
            pnlSubSite.Visible = false;
            PnlUserGroupsSetControls(true);
            lblUserGroupsHeader.Text = SPUtilityHelper.GetLocalizedString("GROUPS_OF", RESOURCES_FILE)
                + " " + siteTitle
                + " " + SPUtilityHelper.GetLocalizedString("SHAREPOINT_WEBSITE", RESOURCES_FILE);


            // Clearing these on every load means each message shows only for the request that set
            // it; button handlers run after Page_Load and can fill them again.
            lblPeopleEditorError.Text = "";
            lblPnlUserGroupsError.Text = "";
            lblPnlUserGroupsMessage.Text = "";
            lblSubSiteError.Text = "";
            lblShowSubSiteMessage.Text = "";

            // check url for adding user authorization
            string siteUrl = string.Empty;

            if (currentNode == null)
            {
                siteUrl = SPContext.Current.Web.Url;

            }
            else
            {
                if (currentNode.Parent == null)
                {
                    // Root is selected
                    siteUrl = SPContext.Current.Web.Url;
                }
                else
                {
                    // SubSite selected
                    SPSecurity.RunWithElevatedPrivileges
                            (
                                delegate()
                                {
                                    using (SPSite site = new SPSite(SPContext.Current.Web.Url))
                                    {
                                        foreach (SPWeb web in site.AllWebs)
                                        {
                                            if (web.ID.ToString() == currentNode.Value)
                                            {
                                                siteUrl = web.Url;
                                                web.Dispose();
                                                break;
                                            }

                                            web.Dispose();
                                        }
                                    }
                                }
                            );
                }
            }

            // The hidden fields carry the chosen web to the create-subsite handler, the form
            // header and the URL hint in PnlSubSiteSetControls.
            hfSiteTitle.Value = siteTitle;
            hfSiteUrl.Value = siteUrl;

            // Reports whether the chosen web breaks permission inheritance; OpenWeb without
            // arguments returns the web that siteUrl points to.
            bool hasUniqueRole = false;

            SPSecurity.RunWithElevatedPrivileges
                                (
                                    delegate()
                                    {
                                        using (SPSite site = new SPSite(siteUrl))
                                        {
                                            using (SPWeb web = site.OpenWeb())
                                            {
                                                hasUniqueRole = web.HasUniqueRoleAssignments;
                                            }
                                        }
                                    }
                                );

            if (hasUniqueRole)
            {
                lblInheritPermission.Text = SPUtilityHelper.GetLocalizedString("HAS_UNIQUE_ROLE_YES", RESOURCES_FILE);
            }
            else
            {
                lblInheritPermission.Text = SPUtilityHelper.GetLocalizedString("HAS_UNIQUE_ROLE_NO", RESOURCES_FILE);
            }

            // get users and groups of a url
            if (!string.IsNullOrEmpty(siteUrl))
            {
                lblGroups.Text = GetUsersAndGroups(siteUrl);
            }

            // Control Groups of current Site

            bool groupsModified;
            
            // Count dropdown items
            if (ddlGroups.Items.Count == 0)
            {
                // An empty dropdown always counts as needing to be filled.
                groupsModified = false;
            }
            else
            {
                groupsModified = true;
            }

            // The dropdown is rebuilt only when its item texts differ from the web's group names
            // in value, order or count. If they match item for item, it is left alone so the
            // user's selection survives the postback. Example: a dropdown of [A, B] with groups
            // [A, B] is kept, while groups [A, B, C] or [B, A] clear and refill it.
            string[] groups = GetGroups(siteUrl).ToArray();

            if (groups.Count() > 0)
            {
                int i = 0;
                string g = string.Empty;

                if (ddlGroups.Items.Count > 0)
                {
                    foreach (ListItem li in ddlGroups.Items)
                    {
                        if (i < groups.Count())
                        {
                            g = groups[i];

                            if (!(li.Text.Equals(g)))
                            {
                                groupsModified = false;
                            }
                        }
                        else
                        {
                            // Groups not same ( more items in dropdown than in url)
                            groupsModified = false;
                        }

                        i++;
                    }

                    // Groups beyond the dropdown's length are never visited by the loop above, so
                    // the counts are compared here.
                    if (ddlGroups.Items.Count < groups.Count())
                    {
                        // Groups not same ( more items in url than in dropdown)
                        groupsModified = false;
                    }
                }

                // Update items in dropdown

                if (!groupsModified)
                {
                    ddlGroups.Items.Clear();

                    for (int j = 0; j < groups.Count(); j++)
                    {
                        ddlGroups.Items.Add(groups[j]);
                    }
                }
                
            }
            else
            {
                // No Groups
                lblGroups.Text += SPUtilityHelper.GetLocalizedString("NO_GROUPS", RESOURCES_FILE);
                // With no groups there is nothing to add a user to, so the whole add-user form is
                // hidden.
                PnlUserGroupsSetControls(false);
            }
        }

        /// <summary>
        /// Adds each resolved entry from the people picker to the group chosen in ddlGroups. It
        /// reports success if at least one addition worked, and then reloads the group listing for
        /// the URL in hfSiteUrl. When entries were resolved, the picker is emptied afterwards
        /// whether or not any addition worked.
        /// </summary>
        protected void btUserAuthorizationOk_Click(object sender, EventArgs e)
        {
            //get usernames of loginnames
            if (peopleEditor.ResolvedEntities.Count == 0)
            {
                lblPeopleEditorError.Text = SPUtilityHelper.GetLocalizedString("ERROR_USERNAME_NOT_SET", RESOURCES_FILE);
            }
            else
            {
                ArrayList resolvedEntities = peopleEditor.ResolvedEntities;
                bool success = false;

                if (resolvedEntities.Count > 0)
                {
                    foreach (Microsoft.SharePoint.WebControls.PickerEntity re in resolvedEntities)
                    {
                        // The picker entity's Description is passed on as the login name that
                        // AddUserToAGroup hands to EnsureUser.
                        if (AddUserToAGroup(re.Description, ddlGroups.SelectedValue))
                        {
                            success = true;
                        }
                    }
                }

                if (success)
                {
                    lblPnlUserGroupsMessage.Text = SPUtilityHelper.GetLocalizedString("USERAUTH_SUCCESS", RESOURCES_FILE);
                    lblGroups.Text = GetUsersAndGroups(hfSiteUrl.Value);
                }
                else
                {
                    // Puts the generic message in front of any exception text that AddUserToAGroup
                    // already wrote into the same label.
                    lblPnlUserGroupsError.Text = SPUtilityHelper.GetLocalizedString("ERROR_USERAUTH", RESOURCES_FILE) + " " + lblPnlUserGroupsError.Text;
                }

                peopleEditor.Entities.Clear();
            }
        }

        protected void ddlLanguage_Init(object sender, EventArgs e)
        {
            ddlLanguage.DataBind();
        }

        /// <summary>
        /// Fills the language choices with locale IDs as item values. CreateSubSite uses the
        /// selected value both to pick the template collection and as the new web's language. It is
        /// raised by the DataBind call in ddlLanguage_Init.
        /// </summary>
        protected void ddlLanguage_DataBinding(object sender, EventArgs e)
        {
            string[,] language = new string[,]
            { 
                { SPUtilityHelper.GetLocalizedString("GERMAN", RESOURCES_FILE), "1031" }, 
                { SPUtilityHelper.GetLocalizedString("ENGLISH", RESOURCES_FILE), "1033" }
            };

            ddlLanguage.Items.Add(new ListItem(language[0, 0], language[0, 1]));
            ddlLanguage.Items.Add(new ListItem(language[1, 0], language[1, 1]));
        }

        /// <summary>
        /// Switches from the overview to the create-subsite form and clears its two field errors.
        /// </summary>
        protected void btShowSubSitePanel_Click(object sender, EventArgs e)
        {
            // click ok button
            ShowSubSitePanel();

            lblSubSiteNameError.Text = "";
            lblSubSiteUrlError.Text = "";
        }

        /// <summary>
        /// Hides the overview and group panels and shows the subsite form, titled with the web
        /// stored in hfSiteTitle. Page_Load makes the other panels visible again on each postback,
        /// so every validation or creation failure calls this again to keep the form open.
        /// </summary>
        private void ShowSubSitePanel()
        {
            // set panels visibility
            pnlUserGroups.Visible = false;
            pnlShowSubSite.Visible = false;

            lblSubSiteHeader.Text = SPUtilityHelper.GetLocalizedString("CREATE_SUBSITE", RESOURCES_FILE)
                + " " + SPUtilityHelper.GetLocalizedString("IN", RESOURCES_FILE)
                + " " + SPUtilityHelper.GetLocalizedString("SHAREPOINT_WEBSITE", RESOURCES_FILE)
                + " " + hfSiteTitle.Value;

            pnlSubSite.Visible = true;
            PnlSubSiteSetControls(true);
        }

        /// <summary>
        /// Checks the name first, then the URL; each failure writes one error and reopens the form.
        /// Valid input is mapped from the radio buttons to flags, and the subsite is created under
        /// the web in hfSiteUrl.
        /// </summary>
        protected void btCreateSubSiteOK_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(tbSubSiteName.Text))
            {
                lblSubSiteNameError.Text = SPUtilityHelper.GetLocalizedString("ERROR_SUBSITENAME_NOT_SET", RESOURCES_FILE);
                ShowSubSitePanel();
            }
            else
            {
                if (string.IsNullOrEmpty(tbSubSiteUrl.Text))
                {
                    lblSubSiteNameError.Text = "";
                    lblSubSiteUrlError.Text = SPUtilityHelper.GetLocalizedString("ERROR_SUBSITEURL_NOT_SET", RESOURCES_FILE);
                    ShowSubSitePanel();
                }
                else
                {
                    lblSubSiteNameError.Text = "";
                    lblSubSiteUrlError.Text = "";

                    // Defaults are unique permissions and link bar on and Quick Launch off; each
                    // flag is changed only by the one radio button tested below, so
                    // rbSubSiteAuthYes means the new web inherits permissions.
                    bool useUniquePermissons = true;
                    bool useLinkBar = true;
                    bool useQuickStartBar = false;

                    if (rbSubSiteAuthYes.Checked)
                    {
                        useUniquePermissons = false;
                    }
                    if (rbSubSiteLinkBarNo.Checked)
                    {
                        useLinkBar = false;
                    }
                    if (rbSubSiteQuickStartBarYes.Checked)
                    {
                        useQuickStartBar = true;
                    }

                    // The selected value is a locale ID such as 1033, parsed as a 16-bit unsigned
                    // number and widened to uint; a non-numeric value throws here.
                    uint languageNumber = Convert.ToUInt16(ddlLanguage.SelectedValue);

                    // The URL text is trimmed, while the name is passed exactly as typed.
                    if (CreateSubSite
                            (hfSiteUrl.Value, tbSubSiteName.Text, tbSubSiteUrl.Text.Trim(), useUniquePermissons,
                             languageNumber, useLinkBar, useQuickStartBar))
                    {
                        //recreate TreeView
                        siteStructure_DataBinding(sender, e);
                        // The tree is expanded and the panels refreshed before the success message
                        // is set, because SelectedNodeShowPanel clears that label.
                        siteStructure.ExpandAll();
                        SelectedNodeShowPanel(sender, e);

                        lblShowSubSiteMessage.Text = SPUtilityHelper.GetLocalizedString("SUBSITE", RESOURCES_FILE)
                                                    + " " + tbSubSiteName.Text
                                                    + " " + SPUtilityHelper.GetLocalizedString("_SUCCESS", RESOURCES_FILE);
                    }
                    else
                    {
                        // CreateSubSite has already written its error into lblSubSiteError;
                        // reopening the form keeps that label visible.
                        ShowSubSitePanel();
                    }
                }
            }
        }

        // get users and groups of a url
        private static string GetUsersAndGroups(string siteUrl)
        {
            // Builds HTML for the groups label. Each group gets a line with its encoded name
            // followed by each role definition bound to it on this web in brackets, then one line
            // per member. Each member line links to the current context web's user display page,
            // using the member's numeric ID and the encoded display name or login name. An empty
            // URL throws instead.
            StringBuilder sb = new StringBuilder();
            string uname = string.Empty;

            if (!string.IsNullOrEmpty(siteUrl))
            {
                SPSecurity.RunWithElevatedPrivileges
                            (
                                delegate()
                                {

                                    using (SPSite site = new SPSite(siteUrl))
                                    {
                                        using (SPWeb web = site.OpenWeb())
                                        {
                                            // Get SPGroupCollection object 

                                            SPGroupCollection groupCollection = web.Groups;
                                            // Iterate over collection 

                                            foreach (SPGroup group in groupCollection)
                                            {
                                                SPUserCollection userCol = group.Users;

                                                // Write Group Name 
                                                sb.Append(br).Append(SPHttpUtility.HtmlEncode(group.Name));

                                                // Role assignments are matched to the group by
                                                // member name, and every matching assignment adds
                                                // its bindings; a group bound to Contribute gets "
                                                // [Contribute] ".
                                                foreach (SPRoleAssignment role in web.RoleAssignments)
                                                {
                                                    if (role.Member.Name == group.Name)
                                                    {
                                                        foreach (SPRoleDefinition roleDefinition in role.RoleDefinitionBindings)
                                                        {
                                                            sb.Append(" [").Append(SPHttpUtility.HtmlEncode(roleDefinition.Name)).Append("] ");
                                                        }
                                                    }
                                                }

                                                sb.Append(br);

                                                foreach (SPUser user in userCol)
                                                {
                                                    // Falls back to the login name when the display name
                                                    // is empty.
                                                    if (!string.IsNullOrEmpty(user.Name))
                                                    {
                                                        uname = user.Name;
                                                    }
                                                    else
                                                    {
                                                        uname = user.LoginName;
                                                    }

                                                    sb
                                                        .Append(" - <a href=\"" + SPContext.Current.Web.Url +
                                                                "/_layouts/userdisp.aspx?Force=True&ID=" + user.ID +
                                                                "\" target=_blank>" + SPHttpUtility.HtmlEncode(uname) + "</a>")
                                                        .Append(br);
                                                }
                                            }

                                        }
                                    }
                                }
                            );
            }
            else
            {
                throw new ArgumentNullException(SPUtilityHelper.GetLocalizedString("ERROR2", RESOURCES_FILE));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the web's group names in the order the Groups collection yields them; an empty
        /// URL gives an empty list without opening any site. SelectedNodeShowPanel compares this
        /// order item by item with the dropdown.
        /// </summary>
        private static List<string> GetGroups(string siteUrl)
        {
            List<string> groups = new List<string>();

            if (!string.IsNullOrEmpty(siteUrl))
            {
                SPSecurity.RunWithElevatedPrivileges
                            (
                            delegate()
                            {

                                using (SPSite site = new SPSite(siteUrl))
                                {
                                    using (SPWeb web = site.OpenWeb())
                                    {
                                        // Get SPGroupCollection object 

                                        SPGroupCollection groupCollection = web.Groups;
                                        // Iterate over collection 

                                        foreach (SPGroup group in groupCollection)
                                        {
                                            groups.Add(group.Name);
                                        }
                                    }
                                }

                            }
                );
            }

            return groups;
        }

        /// <summary>
        /// Returns true only when the user was resolved, the named group was found and the add
        /// completed. It returns false at once when the calling user lacks ManagePermissions on the
        /// context web. Exceptions are caught and their message is written to the group error
        /// label, so the caller sees only false.
        /// </summary>
        private bool AddUserToAGroup(string userLoginName, string userGroupName)
        {
            bool ret = false;

            // only a user who may manage the site's permissions adds users to its groups
            if (!SPContext.Current.Web.DoesUserHavePermissions(SPBasePermissions.ManagePermissions))
            {
                return ret;
            }

            SPSecurity.RunWithElevatedPrivileges
            (
                delegate()
                {
                    // Opens the web at the page's request URL rather than at hfSiteUrl; the group
                    // is then looked up among that site collection's SiteGroups by name.
                    using (SPSite site = new SPSite(Page.Request.Url.ToString()))
                    {
                        using (SPWeb web = site.OpenWeb())
                        {
                            try
                            {
                                // Allow Updates
                                web.AllowUnsafeUpdates = true;
                                // EnsureUser returns the user for the login, adding it to the
                                // web's users if needed; a login that cannot be resolved throws
                                // and lands in the catch.
                                SPUser spUser = web.EnsureUser(userLoginName);

                                if (spUser != null)
                                {
                                    SPGroup spGroup = web.SiteGroups[userGroupName];

                                    if (spGroup != null)
                                    {
                                        // Add User to Group
                                        spGroup.AddUser(spUser);
                                        ret = true;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                lblPnlUserGroupsError.Text = SPUtilityHelper.GetLocalizedString("ERROR", RESOURCES_FILE) + ": " + ex.Message;
                            }
                            finally
                            {
                                // Deny Updates
                                web.AllowUnsafeUpdates = false;
                            }
                        }
                    }
                }
            );
            
            return ret;
        }

        /// <summary>
        /// Creates a web named subsiteName at subsiteUrl under the web at siteUrl, using the
        /// template for languageNumber, and runs with the current user's own rights. It returns
        /// true only if every step completed, including groups, navigation and the final Update.
        /// isCreated records that the web exists, so a later failure is reported as a partial
        /// success.
        /// </summary>
        private bool CreateSubSite
            (string siteUrl, string subsiteName, string subsiteUrl, bool useUniquePermissons, uint languageNumber,
             bool useLinkBar, bool useQuickStartBar)
        {
            bool ret = false;
            bool isCreated = false;
            SPWeb newWeb = null;

            using (SPSite site = new SPSite(siteUrl))
            {
                using (SPWeb web = site.OpenWeb())
                {
                    try
                    {
                        // Allow Updates
                        web.AllowUnsafeUpdates = true;

                        // Templates are fetched for the chosen language and indexed by template
                        // name.
                        SPWebTemplate newTemplate = web.Site.GetWebTemplates(languageNumber)[webTemplate];
                        // The description is empty, the sixth argument decides unique permissions,
                        // and the last argument is passed as false.
                        newWeb = web.Webs.Add(subsiteUrl, subsiteName, "", languageNumber, newTemplate, useUniquePermissons, false);

                        newWeb.Update();
                        // From here on a failure leaves the new web in place, and the catch
                        // appends the partial-success note.
                        isCreated = true;

                        if (newWeb != null)
                        {
                            if (useUniquePermissons)
                            {
                                // With unique permissions, two groups are created with the current
                                // user as owner and default member: one bound to the Contributor
                                // role and one to Reader. Each is named from a fixed prefix plus
                                // the subsite name and read back by that name to build its role
                                // assignment.
                                newWeb.SiteGroups.Add("Projektgruppe von " + subsiteName, web.CurrentUser, web.CurrentUser, string.Empty);

                                SPGroup currentUserGroupOwner = newWeb.SiteGroups["Projektgruppe von " + subsiteName];
                                SPRoleDefinition rdOwner = newWeb.RoleDefinitions.GetByType(SPRoleType.Contributor);
                                SPRoleAssignment roleAssignmentOwner = new SPRoleAssignment(currentUserGroupOwner);
                                roleAssignmentOwner.RoleDefinitionBindings.Add(rdOwner);

                                newWeb.RoleAssignments.Add(roleAssignmentOwner);

                                //visitors
                                newWeb.SiteGroups.Add("Gästegruppe von " + subsiteName, web.CurrentUser, web.CurrentUser, string.Empty);
                                SPGroup currentUserGroupVisitor = newWeb.SiteGroups["Gästegruppe von " + subsiteName];
                                SPRoleDefinition rdVisitor = newWeb.RoleDefinitions.GetByType(SPRoleType.Reader);
                                SPRoleAssignment roleAssignmentVisitor = new SPRoleAssignment(currentUserGroupVisitor);
                                roleAssignmentVisitor.RoleDefinitionBindings.Add(rdVisitor);

                                newWeb.RoleAssignments.Add(roleAssignmentVisitor);
                            }

                            if (useLinkBar)
                            {
                                // Makes the new web share its parent's top link bar and adds a
                                // link to the new web at the end of the parent's top navigation.
                                newWeb.Navigation.UseShared = true;
                                SPNavigationNode node = new SPNavigationNode(newWeb.Title, newWeb.ServerRelativeUrl);
                                newWeb.ParentWeb.Navigation.TopNavigationBar.AddAsLast(node);
                            }

                            if (useQuickStartBar)
                            {
                                // Adds the same kind of link at the end of the parent's Quick
                                // Launch.
                                SPNavigationNode node = new SPNavigationNode(newWeb.Title, newWeb.ServerRelativeUrl);
                                newWeb.ParentWeb.Navigation.QuickLaunch.AddAsLast(node);
                            }

                            // The final Update runs after all group and navigation changes, and
                            // only then is success reported.
                            newWeb.Update();
                            ret = true;
                        }

                    }
                    catch (Exception ex)
                    {
                        // Writes the exception message into lblSubSiteError, adding the
                        // partial-success note when the web already exists; the method then
                        // returns false.
                        lblSubSiteError.Text = SPUtilityHelper.GetLocalizedString("ERROR", RESOURCES_FILE) + ": " + ex.Message;

                        if (isCreated)
                        {
                            lblSubSiteError.Text += br;
                            lblSubSiteError.Text +=  SPUtilityHelper.GetLocalizedString("SUBSITE", RESOURCES_FILE)
                                + " " + subsiteName
                                + " " + SPUtilityHelper.GetLocalizedString("_SUCCESS_PART", RESOURCES_FILE);
                        }
                    }
                    finally
                    {
                        // Deny Updates
                        web.AllowUnsafeUpdates = false;

                        // newWeb is disposed here on both paths, while web and site are disposed
                        // by their using blocks.
                        if (newWeb != null)
                        {
                            newWeb.Dispose();
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Shows or hides every control of the add-user form together, and looks up their texts
        /// only when showing. It is called with false when the web has no groups.
        /// </summary>
        private void PnlUserGroupsSetControls(bool visible)
        {
            if (visible)
            {
                lblAuthorisation.Text = SPUtilityHelper.GetLocalizedString("GRANT_AUTHORISATION", RESOURCES_FILE);
                lblPeopleEditor.Text = SPUtilityHelper.GetLocalizedString("USERS_GROUPS", RESOURCES_FILE);
                btUserAuthorizationOk.Text = SPUtilityHelper.GetLocalizedString("OK", RESOURCES_FILE);
                btUserAuthorizationCancel.Text = SPUtilityHelper.GetLocalizedString("CANCEL", RESOURCES_FILE);
            }

            lblAuthorisation.Visible = visible;
            lblPeopleEditor.Visible = visible;
            peopleEditor.Visible = visible;
            lblPeopleEditorError.Visible = visible;
            lblPnlUserGroupsError.Visible = visible;
            ddlGroups.Visible = visible;
            btUserAuthorizationOk.Visible = visible;
            btUserAuthorizationCancel.Visible = visible;
        }

        /// <summary>
        /// Shows or hides the create-subsite form controls together. The URL label shows the parent
        /// URL from hfSiteUrl followed by "/...", so hfSiteUrl must already be set when this runs
        /// with true.
        /// </summary>
        private void PnlSubSiteSetControls(bool visible)
        {
            if (visible)
            {
                lblSubSiteName.Text = SPUtilityHelper.GetLocalizedString("NAME", RESOURCES_FILE);
                lblSubSiteUrl.Text = SPUtilityHelper.GetLocalizedString("URL", RESOURCES_FILE);
                lblSubSiteUrl.Text += br;
                lblSubSiteUrl.Text += "(" + hfSiteUrl.Value + "/...)";
                lblSubSiteAuth.Text = SPUtilityHelper.GetLocalizedString("AUTH", RESOURCES_FILE);
                lblSubSiteLanguage.Text = SPUtilityHelper.GetLocalizedString("LANGUAGE", RESOURCES_FILE);
                lblSubSiteQuickStartBar.Text = SPUtilityHelper.GetLocalizedString("QUICKSTARTBAR", RESOURCES_FILE);
                lblSubSiteLinkBar.Text = SPUtilityHelper.GetLocalizedString("LINKBAR", RESOURCES_FILE);
                rbSubSiteAuthYes.Text = SPUtilityHelper.GetLocalizedString("YES", RESOURCES_FILE);
                rbSubSiteAuthNo.Text = SPUtilityHelper.GetLocalizedString("NO", RESOURCES_FILE);
                rbSubSiteQuickStartBarYes.Text = SPUtilityHelper.GetLocalizedString("YES", RESOURCES_FILE);
                rbSubSiteQuickStartBarNo.Text = SPUtilityHelper.GetLocalizedString("NO", RESOURCES_FILE);
                rbSubSiteLinkBarYes.Text = SPUtilityHelper.GetLocalizedString("YES", RESOURCES_FILE);
                rbSubSiteLinkBarNo.Text = SPUtilityHelper.GetLocalizedString("NO", RESOURCES_FILE);
                btCreateSubSiteOK.Text = SPUtilityHelper.GetLocalizedString("OK", RESOURCES_FILE);
                btCreateSubSiteCancel.Text = SPUtilityHelper.GetLocalizedString("CANCEL", RESOURCES_FILE);
            }

            lblSubSiteName.Visible = visible;
            tbSubSiteName.Visible = visible;
            lblSubSiteUrl.Visible = visible;
            tbSubSiteUrl.Visible = visible;
            lblSubSiteAuth.Visible = visible;
            rbSubSiteAuthNo.Visible = visible;
            rbSubSiteAuthYes.Visible = visible;
            lblSubSiteQuickStartBar.Visible = visible;
            rbSubSiteQuickStartBarYes.Visible = visible;
            rbSubSiteQuickStartBarNo.Visible = visible;
            lblSubSiteLinkBar.Visible = visible;
            rbSubSiteLinkBarYes.Visible = visible;
            rbSubSiteLinkBarNo.Visible = visible;
            lblSubSiteLanguage.Visible = visible;
            ddlLanguage.Visible = visible;
            lblSubSiteNameError.Visible = visible;
            lblSubSiteUrlError.Visible = visible;
            lblSubSiteError.Visible = visible;
        }

        /// <summary>
        /// Shows or hides the create button, header and message of the overview panel, and sets the
        /// button text only when showing.
        /// </summary>
        private void PnlShowSubSiteSetControls(bool visible)
        {
            if (visible)
            {
                btShowSubSitePanel.Text = SPUtilityHelper.GetLocalizedString("CREATE", RESOURCES_FILE);
            }

            btShowSubSitePanel.Visible = visible;
            lblShowSubSiteHeader.Visible = visible;
            lblShowSubSiteMessage.Visible = visible;
        }
    }
}
