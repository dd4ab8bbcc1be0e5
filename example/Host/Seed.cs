// Example site: the seeded SharePoint stand-in (a site collection at the site's own URL, users, groups, lists).
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace ExampleHost
{
    public static class Seed
    {
        /// <summary>
        /// Creates the web application and site collection, then sets SPContext.Current to the root
        /// web before users, groups and lists are added, so code reading the current context sees
        /// this site.
        /// </summary>
        public static SPSite Create(string siteUrl, string physicalPath)
        {
            SPWebApplication application = new SPWebApplication();
            // The default zone's path is the folder that rivers.owl is later read from, under
            // App_Data.
            application.IisSettings[SPUrlZone.Default] = new SPIisSettings { Path = new DirectoryInfo(physicalPath) };
            SPSite site = application.Sites.Add(siteUrl, @"EXAMPLE\administrator", "administrator@localhost");
            SPWeb web = site.RootWeb;
            web.Title = "Project Repository";
            SPContext.Current = SPContext.GetContext(web);

            // Two of the three users become group members; the third is only ensured on the web.
            SPUser anna = web.EnsureUser(@"EXAMPLE\anna"), ben = web.EnsureUser(@"EXAMPLE\ben");
            web.EnsureUser(@"EXAMPLE\clara");
            AddGroup(web, "Team Site Owners", SPRoleType.Administrator, site.Owner);
            AddGroup(web, "Team Site Members", SPRoleType.Contributor, anna);
            AddGroup(web, "Team Site Visitors", SPRoleType.Reader, ben);

            SPList rivers = web.Lists[web.Lists.Add("Rivers", "Rivers of Europe", SPListTemplateType.GenericList)];
            rivers.Fields.Add("Length", SPFieldType.Number, false);
            rivers.Fields.Add("Country", SPFieldType.Text, false);
            // The custom-typed fields get their properties before being added to the list.
            SPField website = rivers.Fields.CreateNewField("IFrameCustomField", "Website");
            website.Required = true;
            website.SetCustomProperty("iframeWidth", "320");
            website.SetCustomProperty("iframeHeight", "200");
            website.SetCustomProperty("iframeBorder", "Да");
            rivers.Fields.Add(website);
            rivers.Fields.Add("Picture", SPFieldType.URL, false);
            SPField photo = rivers.Fields.CreateNewField("ImageProxyField", "Photo");
            photo.SetCustomProperty("ResizeOnServer", "True");
            photo.SetCustomProperty("MaxWidth", "60");
            photo.SetCustomProperty("MaxHeight", "60");
            rivers.Fields.Add(photo);
            // A trailing slash on siteUrl is trimmed first, so appending /images/river.png never
            // yields a double slash.
            string picture = siteUrl.TrimEnd('/') + "/images/river.png";
            foreach (string[] river in new[]
            {
                new[] { "Donau", "2850", "Germany" }, new[] { "Rhein", "1233", "Switzerland" }, new[] { "Elbe", "1094", "Czechia" },
                new[] { "Main", "527", "Germany" }, new[] { "Mosel", "544", "France" }
            })
            {
                SPListItem item = rivers.AddItem();
                item["Title"] = river[0];
                item["Length"] = double.Parse(river[1]);
                item["Country"] = river[2];
                // The value is built as ;# URL ;# text ;#, for Donau ending in ;#Donau page;#,
                // with the URL being the default view's full address.
                item["Website"] = ";#" + site.MakeFullUrl(rivers.DefaultViewUrl) + ";#" + river[0] + " page;#";
                // A URL field value is url, description; the picture address serves as both.
                item["Picture"] = picture + ", " + picture;
                item["Photo"] = picture;
                item.Update();
            }
            SPView all = rivers.DefaultView;
            foreach (string field in new[] { "Length", "Country", "Website", "Picture", "Photo" }) all.ViewFields.Add(field);
            // The view shows rivers longer than 1000, longest first, 30 rows a page, and does not
            // become the default; from the seeded data that is Donau 2850, Rhein 1233 and Elbe
            // 1094.
            rivers.Views.Add("Long rivers", new StringCollection { "Title", "Length", "Country" },
                "<Where><Gt><FieldRef Name=\"Length\" /><Value Type=\"Number\">1000</Value></Gt></Where><OrderBy><FieldRef Name=\"Length\" Ascending=\"FALSE\" /></OrderBy>", 30, true, false);

            SPDocumentLibrary ontologies = (SPDocumentLibrary)web.Lists[web.Lists.Add("OntologyXMLFiles", "Ontology files", SPListTemplateType.DocumentLibrary)];
            // The field is looked up by the name Fields.Add returns; only its display title
            // changes to Description, while the view and code use Description0.
            ontologies.Fields.GetFieldByInternalName(ontologies.Fields.Add("Description0", SPFieldType.Note, false)).Title = "Description";
            ontologies.DefaultView.ViewFields.Add("Description0");
            // Three files: one read from App_Data, one that is not XML and one with only an
            // ontology header.
            ontologies.RootFolder.Files.Add("rivers.owl", File.ReadAllBytes(Path.Combine(physicalPath, "App_Data", "rivers.owl")));
            ontologies.RootFolder.Files.Add("broken.owl", Encoding.UTF8.GetBytes("this is no XML"));
            ontologies.RootFolder.Files.Add("empty.owl", Encoding.UTF8.GetBytes("<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns:owl=\"http://www.w3.org/2002/07/owl#\"><owl:Ontology rdf:about=\"http://example.org/empty\"/></rdf:RDF>"));
            web.Folders["_catalogs/wp"].Files.Add("ListRandomWebPart.webpart", Encoding.UTF8.GetBytes("<webParts><webPart xmlns=\"http://schemas.microsoft.com/WebPart/v3\"><metaData><type name=\"ZALNEVIO.Labs.ProjectRepository.WebParts.ListRandomWebPart.ListRandomWebPart.ListRandomWebPart, ZALNEVIO.Labs.ProjectRepository.WebParts.ListRandomWebPart\" /></metaData></webPart></webParts>"));
            return site;
        }

        private static void AddGroup(SPWeb web, string name, SPRoleType role, SPUser member)
        {
            // The group is owned by the site owner with one member; the role assignment then
            // grants it the given role on the web.
            web.SiteGroups.Add(name, web.Site.Owner, member, "");
            SPRoleAssignment assignment = new SPRoleAssignment(web.SiteGroups[name]);
            assignment.RoleDefinitionBindings.Add(web.RoleDefinitions.GetByType(role));
            web.RoleAssignments.Add(assignment);
        }
    }
}
