// Stand-in for SharePoint 2010 (Microsoft.SharePoint): features of a site collection. A feature is read from
// TEMPLATE/FEATURES/<folder>/feature.xml below the host's base directory; activating it provisions the modules of
// its element manifests (their files go into the list at the module's Url) and calls its receiver, as SharePoint does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint
{
    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties) { }
        public virtual void FeatureDeactivating(SPFeatureReceiverProperties properties) { }
        public virtual void FeatureInstalled(SPFeatureReceiverProperties properties) { }
        public virtual void FeatureUninstalling(SPFeatureReceiverProperties properties) { }
    }

    public class SPFeatureReceiverProperties
    {
        internal SPFeatureReceiverProperties(SPFeature feature) { Feature = feature; }
        public SPFeature Feature { get; private set; }
        public SPFeatureDefinition Definition { get { return Feature.Definition; } }
    }

    public class SPFeature
    {
        internal SPFeature(SPFeatureDefinition definition, object parent) { Definition = definition; Parent = parent; }
        public SPFeatureDefinition Definition { get; private set; }
        public object Parent { get; private set; }
        public Guid DefinitionId { get { return Definition.Id; } }
    }

    public class SPElementDefinition
    {
        internal SPElementDefinition(XmlNode node) { XmlDefinition = node; }
        public XmlNode XmlDefinition { get; private set; }
    }

    public class SPElementDefinitionCollection : IEnumerable
    {
        private readonly List<SPElementDefinition> elements;
        internal SPElementDefinitionCollection(IEnumerable<SPElementDefinition> elements) { this.elements = elements.ToList(); }
        public IEnumerator GetEnumerator() { return elements.GetEnumerator(); }
    }

    public class SPFeatureDefinition
    {
        private readonly string folder;
        private readonly XmlElement feature;

        private SPFeatureDefinition(string folder, XmlElement feature)
        {
            this.folder = folder;
            this.feature = feature;
        }

        internal static IEnumerable<SPFeatureDefinition> All
        {
            get
            {
                string features = Path.Combine(SPUtility.GetGenericSetupPath("TEMPLATE"), "FEATURES");
                if (!Directory.Exists(features)) yield break;
                foreach (string folder in Directory.GetDirectories(features))
                {
                    string file = Path.Combine(folder, "feature.xml");
                    if (!File.Exists(file)) file = Path.Combine(folder, "Feature.xml");
                    if (!File.Exists(file)) continue;
                    XmlDocument doc = new XmlDocument();
                    doc.Load(file);
                    yield return new SPFeatureDefinition(folder, doc.DocumentElement);
                }
            }
        }

        public Guid Id { get { return new Guid(feature.GetAttribute("Id")); } }

        public string GetTitle(CultureInfo culture)
        {
            return SPUtility.GetLocalizedString(feature.GetAttribute("Title"), feature.GetAttribute("DefaultResourceFile"), (uint)culture.LCID);
        }

        public SPElementDefinitionCollection GetElementDefinitions(CultureInfo culture)
        {
            List<SPElementDefinition> elements = new List<SPElementDefinition>();
            foreach (XmlElement manifest in feature.GetElementsByTagName("ElementManifest"))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(folder, Local(manifest.GetAttribute("Location"))));
                elements.AddRange(doc.DocumentElement.ChildNodes.OfType<XmlElement>().Select(e => new SPElementDefinition(e)));
            }
            return new SPElementDefinitionCollection(elements);
        }

        /// <summary>A path of the definition (SharePoint writes them with backslashes) on this machine.</summary>
        private static string Local(string path) { return path.Replace('\\', Path.DirectorySeparatorChar); }

        internal SPFeatureReceiver CreateReceiver()
        {
            string assembly = feature.GetAttribute("ReceiverAssembly"), type = feature.GetAttribute("ReceiverClass");
            return type.Length == 0 ? null : (SPFeatureReceiver)Activator.CreateInstance(Type.GetType(type + ", " + assembly, true));
        }

        /// <summary>Puts the files of the element manifests' modules into the lists at the modules' URLs.</summary>
        internal void Provision(SPWeb web)
        {
            foreach (SPElementDefinition element in GetElementDefinitions(CultureInfo.InvariantCulture))
            {
                XmlElement module = (XmlElement)element.XmlDefinition;
                // Only Module elements are provisioned here; ListInstance, Field, ContentType,
                // CustomAction and the other elements that SharePoint provisions on activation are
                // skipped.
                if (module.Name != "Module") continue;
                SPFolder target = web.Folders[module.GetAttribute("Url")];
                string source = Path.Combine(folder, Local(module.GetAttribute("Path")));
                foreach (XmlElement file in module.GetElementsByTagName("File"))
                    using (Stream content = File.OpenRead(Path.Combine(source, Local(file.GetAttribute("Path")))))
                        target.Files.Add(file.GetAttribute("Url"), content, true);
            }
        }
    }

    public class SPFeatureCollection
    {
        private readonly SPSite site;
        private readonly List<SPFeature> features = new List<SPFeature>();

        internal SPFeatureCollection(SPSite site) { this.site = site; }

        public SPFeature this[Guid featureId] { get { return features.FirstOrDefault(f => f.DefinitionId == featureId); } }

        public SPFeature Add(Guid featureId)
        {
            if (this[featureId] != null) throw new SPException("Feature " + featureId + " is already activated.");
            // The feature.xml Scope and ActivationDependencies are not read, so any installed
            // definition activates on the site collection, whereas SharePoint checks both.
            SPFeatureDefinition definition = SPFeatureDefinition.All.FirstOrDefault(d => d.Id == featureId);
            if (definition == null) throw new SPException("Feature " + featureId + " is not installed in this farm.");
            SPFeature feature = new SPFeature(definition, site);
            definition.Provision(site.RootWeb);
            features.Add(feature);
            SPFeatureReceiver receiver = definition.CreateReceiver();
            if (receiver != null) receiver.FeatureActivated(new SPFeatureReceiverProperties(feature));
            return feature;
        }

        public void Remove(Guid featureId)
        {
            SPFeature feature = this[featureId];
            if (feature == null) throw new SPException("Feature " + featureId + " is not activated.");
            SPFeatureReceiver receiver = feature.Definition.CreateReceiver();
            if (receiver != null) receiver.FeatureDeactivating(new SPFeatureReceiverProperties(feature));
            features.Remove(feature);
        }

        /// <summary>The features installed in the farm (the setup folder's FEATURES).</summary>
        public static IEnumerable<SPFeatureDefinition> Definitions { get { return SPFeatureDefinition.All; } }
    }
}
