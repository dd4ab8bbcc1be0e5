// Stand-in for SharePoint 2010 (Microsoft.SharePoint): site collections and webs, kept in memory.
// Only the members this project calls; every SPSite opened on a URL shares the data of the site collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        internal static readonly List<SPSite> All = new List<SPSite>();
        private readonly SPSite data;
        private readonly Guid id = Guid.NewGuid();
        private readonly string url;
        private readonly SPWebApplication webApplication;
        private SPWeb rootWeb;
        private SPFeatureCollection features;
        private SPUser owner, systemAccount;
        private int nextPrincipalId = 1;
        internal readonly SPUserCollection users = new SPUserCollection();
        internal readonly SPGroupCollection groups;
        internal readonly SPRoleDefinitionCollection roleDefinitions = new SPRoleDefinitionCollection();
        private readonly string requestUrl;
        private readonly SPUserToken token;

        internal SPSite(SPWebApplication application, string siteUrl, string ownerLogin)
        {
            data = this;
            groups = new SPGroupCollection(this);
            url = siteUrl.TrimEnd('/');
            webApplication = application;
            foreach (SPRoleType type in new[] { SPRoleType.Reader, SPRoleType.Contributor, SPRoleType.WebDesigner, SPRoleType.Administrator })
                roleDefinitions.Add(new SPRoleDefinition(type));
            systemAccount = NewUser(@"SHAREPOINT\system", "System Account");
            owner = NewUser(ownerLogin, ownerLogin);
            rootWeb = new SPWeb(this, null, "", "Team Site", 1033);
            features = new SPFeatureCollection(this);
            rootWeb.Lists.AddWebPartGallery();
            lock (All) All.Add(this);
        }

        public SPSite(string requestUrl) : this(Find(s => requestUrl.StartsWith(s.url, StringComparison.OrdinalIgnoreCase), requestUrl), requestUrl, null) { }
        public SPSite(Guid id) : this(id, null) { }
        public SPSite(Guid id, SPUserToken userToken) : this(Find(s => s.id == id, id.ToString()), null, userToken) { }

        private SPSite(SPSite site, string requestUrl, SPUserToken userToken)
        {
            data = site;
            this.requestUrl = requestUrl;
            token = userToken;
        }

        private static SPSite Find(Func<SPSite, bool> match, string what)
        {
            lock (All)
            {
                SPSite site = All.Where(match).OrderByDescending(s => s.url.Length).FirstOrDefault();
                if (site == null) throw new System.IO.FileNotFoundException("The site " + what + " could not be found in the Web application.");
                return site;
            }
        }

        internal SPUser NewUser(string login, string name)
        {
            SPUser user = new SPUser(data.nextPrincipalId++, login, name);
            data.users.Add(user);
            return user;
        }

        internal int NextPrincipalId() { return data.nextPrincipalId++; }

        public Guid ID { get { return data.id; } }
        public string Url { get { return data.url; } }
        public string ServerRelativeUrl { get { string path = new Uri(data.url).AbsolutePath; return path.Length > 1 ? path.TrimEnd('/') : "/"; } }
        public SPWebApplication WebApplication { get { return data.webApplication; } }
        public SPWeb RootWeb { get { return data.rootWeb; } }
        public SPFeatureCollection Features { get { return data.features; } }

        public string MakeFullUrl(string strUrl)
        {
            if (strUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase)) return strUrl;
            return strUrl.StartsWith("/") ? new Uri(Url).GetLeftPart(UriPartial.Authority) + strUrl : Url + "/" + strUrl;
        }
        public SPUser Owner { get { return data.owner; } }
        public SPUser SystemAccount { get { return data.systemAccount; } }
        public SPUserToken UserToken { get { return token ?? data.owner.UserToken; } }
        public bool CatchAccessDeniedException { get; set; }

        public SPWebTemplateCollection GetWebTemplates(uint lcid) { return new SPWebTemplateCollection(); }

        public IEnumerable<SPWeb> AllWebs
        {
            get { return new[] { RootWeb }.Concat(Descendants(RootWeb)).ToList(); }
        }

        private static IEnumerable<SPWeb> Descendants(SPWeb web)
        {
            foreach (SPWeb sub in web.Webs)
            {
                yield return sub;
                foreach (SPWeb inner in Descendants(sub)) yield return inner;
            }
        }

        /// <summary>The deepest web whose URL starts the URL this site was opened with.</summary>
        public SPWeb OpenWeb()
        {
            if (requestUrl == null) return RootWeb;
            string path = requestUrl.Substring(Url.Length).Split('?')[0].Trim('/');
            SPWeb web = RootWeb;
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                SPWeb sub = web.Webs.Cast<SPWeb>().FirstOrDefault(w => w.Name.Equals(part, StringComparison.OrdinalIgnoreCase));
                if (sub == null) break;
                web = sub;
            }
            return web;
        }

        public SPWeb OpenWeb(Guid gWebId)
        {
            SPWeb web = AllWebs.FirstOrDefault(w => w.ID == gWebId);
            if (web == null) throw new System.IO.FileNotFoundException("There is no Web with the ID " + gWebId + ".");
            return web;
        }


        public void Dispose() { }
    }

    public class SPWeb : SPSecurableObject, IDisposable
    {
        private readonly SPSite site;
        private readonly SPWeb parentWeb;
        internal readonly string Path;
        private readonly List<SPWeb> webs = new List<SPWeb>();
        private readonly SPPropertyBag properties = new SPPropertyBag();
        private readonly Hashtable allProperties = new Hashtable();

        internal SPWeb(SPSite site, SPWeb parentWeb, string path, string title, uint language)
        {
            this.site = site;
            this.parentWeb = parentWeb;
            Path = path;
            Title = title;
            Language = language;
            ID = Guid.NewGuid();
            Lists = new SPListCollection(this);
            Navigation = new Microsoft.SharePoint.Navigation.SPNavigation();
            Folders = new SPFolderCollection(this);
            Webs = new SPWebCollection(this, webs);
            if (parentWeb == null) BreakRoleInheritance(false);
        }

        public Guid ID { get; private set; }
        public string Title { get; set; }
        public uint Language { get; private set; }
        public string Name { get { int slash = Path.LastIndexOf('/'); return Path.Substring(slash + 1); } }
        public string Url { get { return Path.Length == 0 ? site.Url : site.Url + "/" + Path; } }
        public string ServerRelativeUrl { get { return Path.Length == 0 ? site.ServerRelativeUrl : site.ServerRelativeUrl.TrimEnd('/') + "/" + Path; } }
        public SPSite Site { get { return site; } }
        public SPWeb ParentWeb { get { return parentWeb; } }
        public SPWebCollection Webs { get; private set; }
        public SPListCollection Lists { get; private set; }
        public bool AllowUnsafeUpdates { get; set; }
        public SPPropertyBag Properties { get { return properties; } }
        public Hashtable AllProperties { get { return allProperties; } }
        /// <summary>
        /// This is always the site owner in this stub, whatever user token the site was opened
        /// with; SharePoint returns the user of the current request or token.
        /// </summary>
        public SPUser CurrentUser { get { return site.Owner; } }

        /// <summary>The site's owner holds every permission; another user holds one through Full Control, given to the user or a group of the user.</summary>
        public bool DoesUserHavePermissions(SPBasePermissions permissionMask)
        {
            // The mask is not read: any requested permission is answered by the owner test or the
            // Full Control test.
            SPUser user = CurrentUser;
            return user == site.Owner || RoleAssignments.Cast<SPRoleAssignment>().Any(a =>
                (a.Member == user || (a.Member is SPGroup && ((SPGroup)a.Member).Users.Cast<SPUser>().Contains(user)))
                && a.RoleDefinitionBindings.Cast<SPRoleDefinition>().Any(d => d.Type == SPRoleType.Administrator));
        }
        public SPRegionalSettings RegionalSettings { get { return new SPRegionalSettings(Language); } }
        /// <summary>
        /// Both properties return the same collection of every user the site collection has
        /// created; in SharePoint, AllUsers and SiteUsers are different sets.
        /// </summary>
        public SPUserCollection AllUsers { get { return site.users; } }
        public SPUserCollection SiteUsers { get { return site.users; } }
        public SPGroupCollection SiteGroups { get { return site.groups; } }
        public Microsoft.SharePoint.Navigation.SPNavigation Navigation { get; private set; }
        public SPFolderCollection Folders { get; private set; }

        /// <summary>The view whose page has this URL (absolute, server-relative or web-relative).</summary>
        public SPView GetViewFromUrl(string listUrl)
        {
            string path = listUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(new Uri(listUrl).AbsolutePath) : listUrl;
            foreach (SPList list in Lists)
                foreach (SPView view in list.Views)
                    if (view.ServerRelativeUrl.Equals(path, StringComparison.OrdinalIgnoreCase) || view.Url.Equals(path.TrimStart('/'), StringComparison.OrdinalIgnoreCase))
                        return view;
            throw new ArgumentException("The view " + listUrl + " does not exist.");
        }

        /// <summary>The item at this URL (absolute or server-relative): a library file's URL or a list item's "n_.000" URL.</summary>
        public SPListItem GetListItem(string strUrl)
        {
            string path = strUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(new Uri(strUrl).AbsolutePath) : strUrl;
            while (path.Contains("//")) path = path.Replace("//", "/");
            foreach (SPList list in Lists)
                foreach (SPListItem item in list.Items)
                    if ((ServerRelativeUrl.TrimEnd('/') + "/" + item.Url).Equals(path, StringComparison.OrdinalIgnoreCase)) return item;
            throw new System.IO.FileNotFoundException("The item " + strUrl + " does not exist.");
        }

        public SPFile GetFile(Guid uniqueId)
        {
            foreach (SPList list in Lists)
                foreach (SPListItem item in list.Items)
                    if (item.UniqueId == uniqueId && item.File != null) return item.File;
            throw new System.IO.FileNotFoundException("The file " + uniqueId + " does not exist.");
        }

        /// <summary>The groups that have permissions on this web.</summary>
        public SPGroupCollection Groups
        {
            get { return new SPGroupCollection(RoleAssignments.Cast<SPRoleAssignment>().Select(a => a.Member).OfType<SPGroup>()); }
        }
        public SPRoleDefinitionCollection RoleDefinitions { get { return site.roleDefinitions; } }
        internal override SPSecurableObject ParentSecurable { get { return parentWeb; } }

        public SPUser EnsureUser(string logonName)
        {
            SPUser user = site.users.Cast<SPUser>().FirstOrDefault(u => u.LoginName.Equals(logonName, StringComparison.OrdinalIgnoreCase));
            // An unknown login is created on the spot without any check, whereas SharePoint
            // resolves it against the authentication provider and throws if it cannot.
            return user ?? site.NewUser(logonName, logonName);
        }

        /// <summary>
        /// These are empty bodies: changes are kept in memory as soon as they are set, whereas
        /// SharePoint's Update writes them to the content database and Dispose releases the web's
        /// resources.
        /// </summary>
        public void Update() { }
        public void Dispose() { }
    }

    public class SPWebCollection : IEnumerable
    {
        private readonly SPWeb parent;
        private readonly List<SPWeb> webs;

        internal SPWebCollection(SPWeb parent, List<SPWeb> webs)
        {
            this.parent = parent;
            this.webs = webs;
        }

        public SPWeb Add(string strWebUrl, string strTitle, string strDescription, uint nLCID, SPWebTemplate webTemplate, bool useUniquePermissions, bool bConvertIfThere)
        {
            string path = parent.Path.Length == 0 ? strWebUrl.Trim('/') : parent.Path + "/" + strWebUrl.Trim('/');
            if (parent.Site.AllWebs.Any(w => w.Path.Equals(path, StringComparison.OrdinalIgnoreCase)))
                throw new SPException("A site already exists at " + path + ".");
            SPWeb web = new SPWeb(parent.Site, parent, path, strTitle, nLCID);
            if (useUniquePermissions) web.BreakRoleInheritance(false);
            webs.Add(web);
            return web;
        }

        public IEnumerator GetEnumerator() { return webs.GetEnumerator(); }
    }

    public class SPPropertyBag : StringDictionary
    {
        /// <summary>
        /// This is empty here because values set on the bag are kept at once, while SharePoint
        /// saves them only on Update.
        /// </summary>
        public void Update() { }
    }

    public class SPUserToken
    {
        internal SPUserToken() { }
    }

    public class SPException : System.Runtime.InteropServices.ExternalException
    {
        internal const int NotFound = -2146232832;
        public SPException(string message) : base(message) { }
        public SPException(string message, Exception innerException) : base(message, innerException) { }
        internal SPException(string message, int errorCode) : base(message, errorCode) { }
    }

    public sealed class SPSecurity
    {
        public delegate void CodeToRunElevated();

        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            // Runs the delegate directly under the caller's identity, whereas SharePoint runs it
            // as the application pool account with the system account's rights.
            secureCode();
        }
    }

    public class SPContext
    {
        /// <summary>Set by the host (the example site sets its root web): SharePoint takes it from the request.</summary>
        public static SPContext Current { get; set; }

        public static SPContext GetContext(SPWeb web) { return new SPContext { Web = web }; }

        public SPWeb Web { get; private set; }
        public SPSite Site { get { return Web.Site; } }
        public SPRegionalSettings RegionalSettings { get { return Web.RegionalSettings; } }
    }

    public class SPRegionalSettings
    {
        internal SPRegionalSettings(uint localeId) { LocaleId = localeId; }
        public uint LocaleId { get; private set; }
    }
}

namespace Microsoft.SharePoint.Administration
{
    public enum SPUrlZone { Default, Intranet, Internet, Custom, Extranet }

    public class SPIisSettings
    {
        public System.IO.DirectoryInfo Path { get; set; }
    }

    public class SPWebApplication
    {
        public SPWebApplication()
        {
            IisSettings = new Dictionary<SPUrlZone, SPIisSettings>();
            Sites = new SPSiteCollection(this);
        }

        public Dictionary<SPUrlZone, SPIisSettings> IisSettings { get; private set; }
        public SPSiteCollection Sites { get; private set; }

        /// <summary>The web application's address (every zone answers at the address of its site collections).</summary>
        public Uri GetResponseUri(SPUrlZone zone)
        {
            // The zone is ignored, and the scheme, host and port of the first site collection are
            // returned, so this throws when no site collection has been added; SharePoint answers
            // with the zone's own public URL.
            return new Uri(new Uri(Sites.sites[0].Url).GetLeftPart(UriPartial.Authority) + "/");
        }
    }

    public class SPSiteCollection
    {
        private readonly SPWebApplication application;
        internal SPSiteCollection(SPWebApplication application) { this.application = application; }

        internal readonly List<SPSite> sites = new List<SPSite>();

        public SPSite Add(string siteUrl, string ownerLogin, string ownerEmail)
        {
            SPSite site = new SPSite(application, siteUrl, ownerLogin);
            sites.Add(site);
            return site;
        }
    }
}
