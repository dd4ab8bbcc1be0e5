using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace ProjectRepository.Tests
{
    /// <summary>Starts the example site with the README's command (example/run.sh) on a loopback port for the site tests.</summary>
    public class SiteFixture : IDisposable
    {
        private readonly Process process;
        public readonly string Url;
        /// <summary>The checkout's root folder.</summary>
        public readonly string Root;

        public SiteFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "ProjectRepository.slnx"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            string port = Environment.GetEnvironmentVariable("SITE_TEST_PORT") ?? "8391";
            Root = root;
            Url = "http://127.0.0.1:" + port + "/";
            // setsid makes the script lead its own process group, with a group id equal to this
            // pid, so Dispose can stop everything the script started.
            ProcessStartInfo start = new ProcessStartInfo("setsid", "bash example/run.sh") { WorkingDirectory = root, UseShellExecute = false };
            start.EnvironmentVariables["PORT"] = port;
            process = Process.Start(start);
            // Polls once a second for up to four minutes. It gives up early if the script has
            // already exited.
            for (DateTime until = DateTime.Now.AddMinutes(4); ; Thread.Sleep(1000))
            {
                try
                {
                    // Any successful response counts as started. Refused connections and error
                    // statuses both arrive as WebException and are retried.
                    new Browser().Get(Url);
                    return;
                }
                catch (WebException)
                {
                    if (DateTime.Now > until || process.HasExited) throw new Exception("The example site did not start");
                }
            }
        }

        public void Dispose()
        {
            // A negative pid signals the whole process group. "--" keeps "-pid" from being read as
            // an option.
            Process.Start("kill", "-TERM -- -" + process.Id).WaitForExit();
            process.WaitForExit(10000);
        }
    }

    /// <summary>
    /// Tests in this collection share one SiteFixture, so the site is started only once for all of
    /// them.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    /// <summary>GETs pages and posts their forms back as a browser does, keeping cookies.</summary>
    public class Browser
    {
        private readonly CookieContainer cookies = new CookieContainer();
        public string Html { get; private set; }
        public string Location { get; private set; }

        public string Get(string url)
        {
            return Send((HttpWebRequest)WebRequest.Create(url), null, null);
        }

        /// <summary>Posts the form of the last page with its fields, changed by <paramref name="values"/> (a null value removes a field).</summary>
        public string Post(IDictionary<string, string> values)
        {
            // Needs a page loaded by Get first: the form, its action and Location all come from
            // the last response.
            Dictionary<string, string> fields = Fields(Html);
            foreach (KeyValuePair<string, string> value in values)
                if (value.Value == null) fields.Remove(value.Key); else fields[value.Key] = value.Value;
            // The action is decoded and then resolved against Location, so relative actions work
            // after redirects.
            string action = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            // a value "a\0b" posts the field twice (several options of a multiple select)
            string body = string.Join("&", fields.SelectMany(f => f.Value.Split('\0').Select(v => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(v))));
            return Send((HttpWebRequest)WebRequest.Create(new Uri(new Uri(Location), action)), "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(body));
        }

        /// <summary>Posts the form of the last page as multipart/form-data with a file in the field <paramref name="fileField"/>.</summary>
        public string PostFile(IDictionary<string, string> values, string fileField, string fileName, string content)
        {
            Dictionary<string, string> fields = Fields(Html);
            foreach (KeyValuePair<string, string> value in values) fields[value.Key] = value.Value;
            string boundary = "----" + Guid.NewGuid().ToString("N");
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> field in fields)
                body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
            body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fileField + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/rdf+xml\r\n\r\n" + content + "\r\n--" + boundary + "--\r\n");
            string action = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            return Send((HttpWebRequest)WebRequest.Create(new Uri(new Uri(Location), action)), "multipart/form-data; boundary=" + boundary, Encoding.UTF8.GetBytes(body.ToString()));
        }

        public string Send(HttpWebRequest request, string contentType, byte[] body)
        {
            request.CookieContainer = cookies;
            // 120 seconds, for slow first requests to the site.
            request.Timeout = 120000;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = contentType;
                using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                using (StreamReader reader = new StreamReader(e.Response.GetResponseStream()))
                    throw new WebException(e.Message + " " + request.RequestUri + "\n" + reader.ReadToEnd(), e, e.Status, e.Response);
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                // ResponseUri is the address after any redirects.
                Location = response.ResponseUri.ToString();
                return Html = reader.ReadToEnd();
            }
        }

        /// <summary>The form's inputs (text, hidden, checked boxes and radios), selected options and text areas.</summary>
        public static Dictionary<string, string> Fields(string html)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(html, "<input[^>]*>"))
            {
                string name = Attribute(input.Value, "name"), type = Attribute(input.Value, "type") ?? "text";
                // Sends only what a browser submits: no disabled fields, buttons or files, and
                // checkboxes and radios only when checked.
                if (name == null || input.Value.Contains("disabled=") || type == "submit" || type == "button" || type == "file" || ((type == "checkbox" || type == "radio") && !input.Value.Contains("checked"))) continue;
                // A checked box without a value posts "on", as browsers do.
                fields[name] = Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            foreach (Match select in Regex.Matches(html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                // A list box (size=) with nothing selected posts nothing. A dropdown without a
                // selection posts its first option.
                if (select.Value.Contains("size=") && !select.Groups[2].Value.Contains("selected")) continue;
                Match option = Regex.Match(select.Groups[2].Value, "<option[^>]*selected[^>]*>");
                if (!option.Success) option = Regex.Match(select.Groups[2].Value, "<option[^>]*>");
                if (option.Success) fields[WebUtility.HtmlDecode(select.Groups[1].Value)] = Attribute(option.Value, "value");
            }
            foreach (Match area in Regex.Matches(html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                fields[WebUtility.HtmlDecode(area.Groups[1].Value)] = WebUtility.HtmlDecode(area.Groups[2].Value.TrimStart('\r', '\n'));
            return fields;
        }

        private static string Attribute(string tag, string name)
        {
            // Only double-quoted values are found. The leading \s keeps "name" from matching
            // inside a longer attribute name.
            Match match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value) : null;
        }
    }
}
