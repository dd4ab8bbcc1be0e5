// Example site: does SharePoint's hosting part. Seeds the stand-in once, sets SPContext.Current to the root web,
// answers a view's URL with the list view page, a list's form URLs (DispForm.aspx, ...) with the list form and a
// library file's URL with the file.
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using Microsoft.SharePoint;

namespace ExampleHost
{
    public class ExampleModule : IHttpModule
    {
        /// <summary>
        /// The check and the assignment of site sit under one lock, so requests arriving together
        /// on a fresh app domain call Seed.Create only once; later reads return the stored site.
        /// </summary>
        private static readonly object seedLock = new object();
        private static SPSite site;

        public static SPSite Site
        {
            get
            {
                lock (seedLock)
                {
                    if (site == null) site = Seed.Create(ConfigurationManager.AppSettings["SiteUrl"], HttpRuntime.AppDomainAppPath);
                    return site;
                }
            }
        }

        public void Init(HttpApplication application)
        {
            // Mapping runs at BeginRequest, before ASP.NET picks a handler, so a rewritten path
            // decides which page handles the request.
            application.BeginRequest += (sender, e) => MapRequest(((HttpApplication)sender).Context);
            // Mono names no charset unless one is set: the pages are UTF-8
            application.PostRequestHandlerExecute += (sender, e) =>
            {
                HttpResponse response = ((HttpApplication)sender).Response;
                if (response.ContentType == "text/html") response.Charset = "utf-8";
            };
        }

        private static void MapRequest(HttpContext context)
        {
            // Lists are tried web by web. Within a list, a view URL wins over the form URLs, and
            // those win over library files. The first match ends the search, and a path that
            // matches nothing is served by ASP.NET unchanged.
            string path = context.Request.Path;
            foreach (SPWeb web in Site.AllWebs)
                foreach (SPList list in web.Lists)
                {
                    SPView view = list.Views.Cast<SPView>().FirstOrDefault(v => v.ServerRelativeUrl.Equals(path, StringComparison.OrdinalIgnoreCase));
                    if (view != null)
                    {
                        // Items lasts for this request only and carries the matched view to
                        // ListView.aspx.
                        context.Items["SPView"] = view;
                        context.RewritePath("~/ListView.aspx", "", context.Request.Url.Query.TrimStart('?'));
                        return;
                    }
                    foreach (string form in new[] { "DispForm", "EditForm", "NewForm" })
                        if (path.Equals(list.RootFolder.ServerRelativeUrl + "/" + form + ".aspx", StringComparison.OrdinalIgnoreCase))
                        {
                            // Mode comes from the form name: DispForm becomes Disp and then
                            // Display, EditForm becomes Edit, and NewForm becomes New. The list ID
                            // is in braced B format, and a missing ID value gives an empty ID.
                            context.RewritePath("~/ListForm.aspx", "", "List=" + list.ID.ToString("B") + "&ID=" + context.Request.QueryString["ID"] + "&Mode=" + form.Replace("Form", "").Replace("Disp", "Display"));
                            return;
                        }
                    SPFile file = list.RootFolder.Files.Cast<SPFile>().FirstOrDefault(f => f.ServerRelativeUrl.Equals(path, StringComparison.OrdinalIgnoreCase));
                    if (file != null)
                    {
                        context.Response.ContentType = MimeMapping.GetMimeMapping(file.Name);
                        using (System.IO.Stream stream = file.OpenBinaryStream()) stream.CopyTo(context.Response.OutputStream);
                        // CompleteRequest skips to EndRequest, so no page handler runs after the
                        // file bytes are written.
                        context.ApplicationInstance.CompleteRequest();
                        return;
                    }
                }
        }

        public void Dispose() { }
    }
}
