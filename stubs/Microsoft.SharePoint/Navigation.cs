// Stand-in for SharePoint 2010: web templates, web navigation (top link bar, quick launch), the people picker,
// and the namespaces (WebPartPages, Workflow) that the project's using directives name without using their types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint
{
    public class SPWebTemplate
    {
        internal SPWebTemplate() { }
    }

    public class SPWebTemplateCollection
    {
        internal SPWebTemplateCollection() { }

        /// <summary>The team site template STS#0 (the stand-in knows no other).</summary>
        public SPWebTemplate this[string name]
        {
            get
            {
                if (name != "STS#0") throw new ArgumentException("Web template " + name + " is not installed.");
                return new SPWebTemplate();
            }
        }
    }
}

namespace Microsoft.SharePoint.Navigation
{
    public class SPNavigationNode
    {
        public SPNavigationNode(string title, string url) { Title = title; Url = url; }
        public string Title { get; set; }
        public string Url { get; set; }
    }

    public class SPNavigationNodeCollection : IEnumerable
    {
        private readonly List<SPNavigationNode> nodes = new List<SPNavigationNode>();
        public SPNavigationNode AddAsLast(SPNavigationNode node) { nodes.Add(node); return node; }
        public IEnumerator GetEnumerator() { return nodes.GetEnumerator(); }
    }

    public class SPNavigation
    {
        internal SPNavigation()
        {
            TopNavigationBar = new SPNavigationNodeCollection();
            QuickLaunch = new SPNavigationNodeCollection();
        }

        public bool UseShared { get; set; }
        public SPNavigationNodeCollection TopNavigationBar { get; private set; }
        public SPNavigationNodeCollection QuickLaunch { get; private set; }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public class PickerEntity
    {
        public string Key { get; set; }
        public string Description { get; set; }
        public bool IsResolved { get; set; }
    }

    /// <summary>The people picker: a text box of account names (separated by ; or ,), resolved against the site's users.</summary>
    public class PeopleEditor : WebControl, IPostBackDataHandler
    {
        private string text = "";

        public PeopleEditor()
        {
            Entities = new ArrayList();
        }

        public ArrayList Entities { get; private set; }

        public ArrayList ResolvedEntities
        {
            get { return new ArrayList(Entities.Cast<PickerEntity>().Where(e => e.IsResolved).ToList()); }
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            text = postCollection[postDataKey] ?? "";
            Entities.Clear();
            SPUserCollection users = SPContext.Current.Web.SiteUsers;
            foreach (string name in text.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).Where(n => n.Length > 0))
            {
                SPUser user = users.Cast<SPUser>().FirstOrDefault(u => u.LoginName.Equals(name, StringComparison.OrdinalIgnoreCase) || u.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                Entities.Add(user == null
                    ? new PickerEntity { Key = name }
                    : new PickerEntity { Key = user.LoginName, Description = user.LoginName, IsResolved = true });
            }
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        protected override void Render(HtmlTextWriter writer)
        {
            string value = string.Join("; ", Entities.Cast<PickerEntity>().Select(p => p.Key));
            writer.Write("<input type=\"text\" name=\"{0}\" id=\"{1}\" value=\"{2}\" />", UniqueID, ClientID, System.Web.HttpUtility.HtmlAttributeEncode(value));
        }
    }
}

namespace Microsoft.SharePoint.Workflow
{
    /// <summary>SharePoint's workflow manager; present so that the project's using directives of this namespace resolve.</summary>
    public class SPWorkflowManager
    {
    }
}

namespace Microsoft.SharePoint.WebPartPages
{
    /// <summary>SharePoint's web part page; present so that the project's using directives of this namespace resolve.</summary>
    public class WebPartPage : Page
    {
    }
}
