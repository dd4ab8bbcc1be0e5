/*
 * Exercises the SharePoint extension methods against a fresh site built for each test. The
 * constructor creates a uniquely named site collection, the user alice and a "Rivers" list of
 * three items. Each fact then drives one group of extensions: item lookup, authorship, groups and
 * lists, property bag, unsafe updates, role inheritance, elevation with event properties, XML
 * hashtable values and localized attributes. xUnit builds a new instance per fact, so only the
 * Resources folder written to disk outlives a test.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;
using ZALNEVIO.Labs.SharePoint.Extensions;
using ZALNEVIO.Labs.SharePoint.Extensions.Helper;

namespace ProjectRepository.Tests
{
    public class ExtensionsTests
    {
        private readonly SPSite site;
        private readonly SPWeb web;
        private readonly SPList list;
        private readonly SPUser alice;

        public ExtensionsTests()
        {
            // A new GUID in the URL gives every test instance its own site collection, so items
            // added by one fact never change another's counts.
            site = new SPWebApplication().Sites.Add("http://localhost/sites/" + Guid.NewGuid().ToString("N"), @"DOMAIN\owner", "owner@localhost");
            web = site.RootWeb;
            alice = web.EnsureUser(@"DOMAIN\alice");
            // Lists.Add returns the new list's ID, which is then used as the indexer key.
            list = web.Lists[web.Lists.Add("Rivers", "", SPListTemplateType.GenericList)];
            list.Fields.Add("Length", SPFieldType.Number, false);
            // "Rhein" and "rhein" differ only in case, which the lookup test uses to tell the two
            // matching modes apart. Length is the title length times 100, so Rhein, Main and rhein
            // get 500, 400 and 500.
            foreach (string title in new[] { "Rhein", "Main", "rhein" })
            {
                SPListItem item = list.AddItem();
                item["Title"] = title;
                item["Length"] = title.Length * 100.0;
                item.Update();
            }
        }

        [Fact]
        public void FindItemsComparesByFieldIdNameOrField()
        {
            // Matching by the Title field's ID ignores case by default, so "RHEIN" hits both Rhein
            // and rhein.
            Assert.Equal(2, list.FindItems(SPListHelper.TitleFieldGuid, "RHEIN").Count());
            // Passing true makes the comparison case-sensitive, which leaves only the lower-case
            // item.
            Assert.Single(list.FindItems("Title", "rhein", true));
            // The value 400 matches only Main, whose four-letter title gave it that length.
            Assert.Equal(new[] { "Main" }, list.FindItems(list.Fields["Length"], "400").Select(i => i.Title));
            Assert.Throws<ArgumentException>(() => list.FindItems("Width", "1"));
            Assert.Throws<ArgumentNullException>(() => list.FindItems((SPField)null, "1"));
            Assert.Equal(3, list.GetItemsAsIEnumerable().Count());
        }

        [Fact]
        public void ItemsCreatedByUserAndTheirAuthor()
        {
            SPListItem item = list.AddItem();
            item["Title"] = "Elbe";
            item["Author"] = alice.ToCamlCompareString();
            item.Update();

            // The compare string joins the user ID and name with ";#", the same form written into
            // Author above.
            Assert.Equal(alice.ID + ";#" + alice.Name, alice.ToCamlCompareString());
            SPListItemCollection created = list.GetItemsCreatedByUser(alice);
            Assert.Equal(new[] { "Elbe" }, created.Cast<SPListItem>().Select(i => i.Title));
            // The three constructor items were created as the current user, while alice owns only
            // the item added here.
            Assert.Equal(3, list.GetItemsCreatedByUser(web.CurrentUser).Count);
            Assert.Same(alice, created[0].GetItemAuthor());
            Assert.Throws<ArgumentNullException>(() => list.GetItemsCreatedByUser(null));
        }

        [Fact]
        public void GroupsUsersAndListsAreFound()
        {
            // The membership checks below show that alice is a member of the group and its owner
            // is not.
            web.SiteGroups.Add("Readers", web.CurrentUser, alice, "");
            SPGroup readers = web.SiteGroups["Readers"];
            // Group names are matched ignoring case, and an ID that doesn't exist, such as -1,
            // gives false.
            Assert.True(web.SiteGroups.GroupExists("readers"));
            Assert.True(web.SiteGroups.GroupExists(readers.ID));
            Assert.False(web.SiteGroups.GroupExists("Writers"));
            Assert.False(web.SiteGroups.GroupExists(-1));
            Assert.True(readers.ContainsUser(alice));
            Assert.False(readers.ContainsUser(web.CurrentUser));
            Assert.True(web.ContainsSiteGroup("Readers"));
            Assert.False(web.ContainsSiteGroup("Writers"));
            Assert.True(web.ContainsList(list.ID));
            Assert.False(web.ContainsList(Guid.NewGuid()));
            Assert.Same(list, web.GetListByInternalName("Rivers"));
            Assert.Null(web.GetListByInternalName("Lakes"));
        }

        [Fact]
        public void PropertyBagValuesAreAddedReadAndRemoved()
        {
            web.AddProperty("project", "rivers");
            Assert.Equal("rivers", web.GetPropertyValue("project"));
            Assert.Equal("rivers", web.Properties["project"]);
            web.RemoveProperty("project");
            Assert.Null(web.GetPropertyValue("project"));
            Assert.Null(web.Properties["project"]);
        }

        [Fact]
        public void UnsafeUpdatesStoreAndRestoreTheFlag()
        {
            // Each unsafe call must restore the flag it found: false stays false here, and true
            // stays true after the system update below.
            SPListItem item = list.Items[0];
            item["Title"] = "Rhine";
            item.UnsafeUpdate();
            Assert.False(web.AllowUnsafeUpdates);
            Assert.Equal("Rhine", list.GetItemById(item.ID).Title);

            web.AllowUnsafeUpdates = true;
            item["Title"] = "Rhenus";
            item.UnsafeSystemUpdate();
            Assert.True(web.AllowUnsafeUpdates);
            Assert.Equal("Rhenus", list.GetItemById(item.ID).Title);

            web.AllowUnsafeUpdates = false;
            list.UnsafeUpdate();
            web.UnsafeUpdate();
            SPAlert alert = alice.Alerts[alice.Alerts.Add(list, SPEventType.All, SPAlertFrequency.Immediate)];
            alert.UnsafeUpdate(false);
            Assert.False(web.AllowUnsafeUpdates);
        }

        [Fact]
        public void RoleInheritanceIsBrokenAndReset()
        {
            SPGroup group = Group("Members");
            // Adding a contributor while the list still inherits permissions throws, so
            // inheritance has to be broken first.
            Assert.Throws<SPException>(() => list.AddContributor(group));
            web.AllowUnsafeUpdates = false;

            // Breaking with false copies nothing, so the list holds only the new contributor and
            // the web keeps zero assignments.
            list.UnsafeBreakRoleInheritance(false);
            list.AddContributor(group);
            Assert.True(list.HasUniqueRoleAssignments);
            Assert.False(web.AllowUnsafeUpdates);
            Assert.Equal(SPRoleType.Contributor, list.RoleAssignments.GetAssignmentByPrincipal(group).RoleDefinitionBindings.Cast<SPRoleDefinition>().Single().Type);
            Assert.Equal(0, web.RoleAssignments.Count);

            SPListItem item = list.Items[0];
            // Copying on break gives the item the list's single contributor assignment; resetting
            // makes it inherit again.
            item.UnsafeBreakRoleInheritance(true, true);
            Assert.True(item.HasUniqueRoleAssignments);
            Assert.Equal(1, item.RoleAssignments.Count);
            item.UnsafeResetRoleInheritance();
            Assert.False(item.HasUniqueRoleAssignments);
            // Breaking again on a list that already has unique assignments keeps its one existing
            // assignment.
            list.UnsafeBreakRoleInheritance(true, false);
            Assert.Equal(1, list.RoleAssignments.Count);
        }

        [Fact]
        public void ElevatedSiteAndAfterProperties()
        {
            // The elevated site has the same ID but the system account's token; using disposes it
            // at the end.
            using (SPSite elevated = site.GetElevatedSite())
            {
                Assert.Equal(site.ID, elevated.ID);
                Assert.Same(site.SystemAccount.UserToken, elevated.UserToken);
            }
            SPItemEventProperties properties = new SPItemEventProperties(list);
            // After-properties are keyed by the field's internal name. An unknown field ID reads
            // as null but throws when set.
            properties.SetAfterProperty(SPListHelper.TitleFieldGuid, "Main");
            Assert.Equal("Main", properties.AfterProperties["Title"]);
            Assert.Equal("Main", properties.GetAfterProperty(SPListHelper.TitleFieldGuid));
            Assert.Null(properties.GetAfterProperty(Guid.NewGuid()));
            Assert.Throws<ArgumentException>(() => properties.SetAfterProperty(Guid.NewGuid(), "x"));
        }

        [Fact]
        public void HashtableKeepsValuesAsXml()
        {
            Hashtable table = new Hashtable();
            // Values are stored as serialized XML strings. A stored null reads back as the type's
            // default (0 for int), and a missing key reads as null.
            table.AddAsXml("length", 1233);
            table.AddAsXml("none", null);
            Assert.Contains("<int>1233</int>", (string)table["length"]);
            Assert.Equal(1233, table.GetFromXml<int>("length"));
            Assert.Equal(0, table.GetFromXml<int>("none"));
            Assert.Null(table.GetFromXml<string>("missing"));
        }

        [Fact]
        public void LocalizedAttributesReadTheResourceFile()
        {
            // SPUtility reads resource files from Resources under the base directory. The
            // culture-neutral TestStrings.resx written here is the last name it tries.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "TestStrings.resx"),
                "<root><data name=\"Cat\"><value>Category text</value></data><data name=\"Name\"><value>Name text</value></data><data name=\"Desc\"><value>Description text</value></data></root>");

            Assert.Equal("Category text", new LocalizedCategoryAttribute("Cat", "TestStrings").Category);
            LocalizedWebDisplayNameAttribute displayName = new LocalizedWebDisplayNameAttribute("Name", "TestStrings");
            LocalizedWebDescriptionAttribute description = new LocalizedWebDescriptionAttribute("Desc", "TestStrings");
            Assert.Equal("Name text", displayName.DisplayName);
            Assert.Equal("Description text", description.Description);
            // Each property is read a second time to check that repeated reads give the same text.
            Assert.Equal("Name text", displayName.DisplayName);
            Assert.Equal("Description text", description.Description);
            // A key absent from the file comes back as the unresolved "$Resources:" token, and a
            // null file name yields an empty string.
            Assert.Equal("$Resources:Missing", SPUtilityHelper.GetLocalizedString("Missing", "TestStrings"));
            Assert.Equal("", SPUtilityHelper.GetLocalizedString("Cat", null));
        }

        /// <summary>
        /// Creates a site group owned by the current user with no default member, then fetches it
        /// by name.
        /// </summary>
        private SPGroup Group(string name)
        {
            web.SiteGroups.Add(name, web.CurrentUser, null, "");
            return web.SiteGroups[name];
        }
    }
}
