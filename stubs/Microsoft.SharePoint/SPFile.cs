// Stand-in for SharePoint 2010 (Microsoft.SharePoint): document libraries and their files, kept in memory.
// A file is its library item's row: name (FileLeafRef), content and properties; it shares the item's UniqueId.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.SharePoint
{
    public class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(SPWeb web, string title, string url = null)
            : base(web, title, SPListTemplateType.DocumentLibrary, url)
        {
        }
    }

    public class SPFile
    {
        internal const string Content = "_Content", FileProperties = "_Properties";
        private readonly SPList list;
        private readonly Dictionary<string, object> row;

        internal SPFile(SPList list, Dictionary<string, object> row)
        {
            this.list = list;
            this.row = row;
        }

        public string Name { get { return (string)row["FileLeafRef"]; } }
        public string Url { get { return list.RootFolder.Url + "/" + Name; } }
        public string ServerRelativeUrl { get { return list.RootFolder.ServerRelativeUrl + "/" + Name; } }
        public Guid UniqueId { get { return (Guid)row["UniqueId"]; } }
        public Hashtable Properties { get { return (Hashtable)row[FileProperties]; } }
        public SPListItem Item { get { return new SPListItem(list, row); } }
        public SPListItem ListItemAllFields { get { return Item; } }

        public Stream OpenBinaryStream() { return new MemoryStream((byte[])row[Content], false); }

        public void SaveBinary(Stream file)
        {
            MemoryStream copy = new MemoryStream();
            file.CopyTo(copy);
            row[Content] = copy.ToArray();
            row["Modified"] = DateTime.Now;
        }

        /// <summary>Properties named like a field of the library are that field's value, as in SharePoint.</summary>
        public void Update()
        {
            foreach (DictionaryEntry property in Properties)
                if (list.Fields.Cast<SPField>().Any(f => f.InternalName == (string)property.Key)) row[(string)property.Key] = property.Value;
        }
    }

    public class SPFileCollection : IEnumerable
    {
        private readonly SPList list;

        internal SPFileCollection(SPList list) { this.list = list; }

        private IEnumerable<SPFile> Files
        {
            get { return list == null ? Enumerable.Empty<SPFile>() : list.rows.Where(r => r.ContainsKey(SPFile.Content)).Select(r => new SPFile(list, r)); }
        }

        public SPFile this[int index] { get { return Files.ElementAt(index); } }

        public SPFile Add(string urlOfFile, byte[] file) { return Add(urlOfFile, new MemoryStream(file), false); }
        public SPFile Add(string urlOfFile, Stream file) { return Add(urlOfFile, file, false); }

        /// <summary>
        /// Any URL with a slash throws here, even one that names this library's own folder.
        /// SharePoint also accepts a file URL that includes the folder.
        /// </summary>
        public SPFile Add(string urlOfFile, Stream file, bool overwrite)
        {
            // a library here holds no sub-folders: a URL with a folder part names a folder that does not exist
            if (urlOfFile.Contains("/")) throw new SPException("The folder " + list.RootFolder.Url + "/" + Path.GetDirectoryName(urlOfFile) + " does not exist.");
            string name = Path.GetFileName(urlOfFile);
            SPFile existing = Files.FirstOrDefault(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (existing != null && !overwrite) throw new SPException("A file with the name " + list.RootFolder.Url + "/" + name + " already exists.");
            if (existing != null)
            {
                existing.SaveBinary(file);
                return existing;
            }
            MemoryStream content = new MemoryStream();
            file.CopyTo(content);
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                { "FileLeafRef", name }, { SPFile.Content, content.ToArray() }, { SPFile.FileProperties, new Hashtable() }
            };
            return new SPFile(list, list.Store(null, values, false));
        }

        public IEnumerator GetEnumerator() { return Files.ToList().GetEnumerator(); }
    }

    public class SPFolderCollection
    {
        private readonly SPWeb web;
        internal SPFolderCollection(SPWeb web) { this.web = web; }

        /// <summary>A list's root folder by its web-relative URL.</summary>
        public SPFolder this[string urlOfFolder]
        {
            get
            {
                SPList list = web.Lists.Cast<SPList>().FirstOrDefault(l => l.RootFolder.Url.Equals(urlOfFolder.Trim('/'), StringComparison.OrdinalIgnoreCase));
                if (list == null) throw new ArgumentException("The folder " + urlOfFolder + " does not exist.");
                return list.RootFolder;
            }
        }
    }
}
