// Stand-in for SharePoint 2010 (Microsoft.SharePoint.Utilities): localized strings from the .resx files of the
// Resources folder, as SharePoint reads them from its setup folder (here: the host's base directory).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Utilities
{
    public sealed class SPUtility
    {
        public static string GetGenericSetupPath(string strSubdir)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strSubdir);
        }

        /// <summary>"$Resources:file,key" or "$Resources:key" (from defaultResourceFile); other text comes back as it is.</summary>
        public static string GetLocalizedString(string source, string defaultResourceFile, uint language)
        {
            const string prefix = "$Resources:";
            if (source == null || !source.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return source;
            string key = source.Substring(prefix.Length).TrimEnd(';');
            string file = defaultResourceFile;
            int comma = key.IndexOf(',');
            if (comma >= 0)
            {
                file = key.Substring(0, comma);
                key = key.Substring(comma + 1);
            }
            string folder = GetGenericSetupPath("Resources");
            string culture = new CultureInfo((int)language).Name;
            foreach (string name in new[] { file + "." + culture + ".resx", file + "." + culture.Split('-')[0] + ".resx", file + ".resx" })
            {
                string path = Path.Combine(folder, name);
                if (!File.Exists(path)) continue;
                XElement data = XDocument.Load(path).Root.Elements("data").FirstOrDefault(d => (string)d.Attribute("name") == key);
                if (data != null) return (string)data.Element("value");
            }
            return source;
        }
    }
}
