using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WebControls;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf;
using System.Web;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Parsers;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature
{
    /// <summary>
    /// Provides a static context for ontology-bound SharePoint calls, as well as 
    /// caches the contents of an ontology for quicker retrieval.
    /// </summary>
    public class OntologyContext
    {
        /// <summary>
        /// Cache of parsed ontologies keyed by the ontology file item's GUID. Every access takes a
        /// lock on this dictionary.
        /// </summary>
        private Dictionary<Guid, IOntology> ontologyStore;

        /// <summary>
        /// Gets the current OntologyContext for the active SPContext.
        /// </summary>
        public static OntologyContext Current { get; private set; }

        private OntologyContext()
        {
            this.ontologyStore = new Dictionary<Guid, IOntology>();
        }

        /// <summary>
        /// The static constructor creates a single instance per AppDomain, so Current and its cache
        /// are shared by all requests and webs.
        /// </summary>
        static OntologyContext()
        {
            OntologyContext.Current = new OntologyContext();
        }

        /// <summary>
        /// Gets the ontology for a particular ontology file GUID.
        /// </summary>
        /// <param name="ontologyFileId">The GUID of the ontology file item.</param>
        /// <returns>The IOntology from the ontology file.</returns>
        public IOntology GetOntology(Guid ontologyFileId)
        {
            // The lock is held while the file loads and parses, so concurrent callers wait instead
            // of parsing the same file twice.
            lock (this.ontologyStore)
            {
                if (!this.ontologyStore.ContainsKey(ontologyFileId))
                {
                    // get the OntologyXMLFiles list
                    var web = SPContext.Current.Web;
                    var list = web.Lists["OntologyXMLFiles"];

                    // get the file from the OntologyXMLFiles list
                    SPFile ontoFile;
                
                    // A missing item returns null without caching anything, so the next call tries
                    // the lookup again.
                    try
                    {
                        ontoFile = list.Items[ontologyFileId].File;
                    }
                    catch
                    {
                        return null;
                    }
                
                    // get the ontology from the external stream
                    // store it in the cache
                    using (var stream = ontoFile.OpenBinaryStream())
                        this.ontologyStore[ontologyFileId] = new RdfXmlParser().Load(stream);
                }
                // Once cached, an ontology is served until ClearOntology removes it. Later edits
                // to the file are not picked up.
                return this.ontologyStore[ontologyFileId];
            }
        }

        /// <summary>
        /// The "ontology::fileUri" property must hold a GUID of an OntologyXMLFiles item. A
        /// non-GUID value throws, and an unset one returns null.
        /// </summary>
        public IOntology GetOntologyForList(SPList list)
        {

            // check the dictionary for the ontology
            if (list.RootFolder.Properties["ontology::fileUri"] != null)
                return this.GetOntology(new Guid(list.RootFolder.Properties["ontology::fileUri"].ToString()));

            return null;
        }

        /// <summary>
        /// Clears the local ontology cache.
        /// </summary>
        /// <param name="ontologyFileId">The SPFile Guid of the cached ontology to clear.</param>
        public void ClearOntology(Guid ontologyFileId)
        {
            // HACK - cache tends to get stale
            lock (this.ontologyStore)
            {
                if (this.ontologyStore.ContainsKey(ontologyFileId))
                {
                    this.ontologyStore.Remove(ontologyFileId);
                }
            }
        }


        /// <summary>
        /// A null or non-RDF ontology yields an &lt;error&gt; document rather than an exception.
        /// </summary>
        public XDocument SerializeList(SPList list, IOntology ontology)
        {
            var rdfOntology = ontology as RdfOntology;
            if (rdfOntology != null)
            {

                // create the new ontology document
                var fileDoc = new XDocument(rdfOntology.Node.Document);
                // The export starts from a copy of the ontology document, so its definitions
                // precede the appended individuals.
                fileDoc.Root.Add(new XComment("/////// exported individuals from " + SPContext.Current.Site.MakeFullUrl(list.DefaultViewUrl) + " ///////"));

                // The local namespace is the last root attribute value contained in the ontology
                // URI, or the whole URI if none matches.
                var thisUri = ontology.Uri.OriginalString;

                // GET the namespace from the RDF file 
                // (why doesn't the ontology know this???)
                var local = fileDoc.Root.Attributes().Where(x => thisUri.Contains(x.Value)).Select(x => x.Value).LastOrDefault() ?? thisUri;

                // FOR every item in the ontology list (currently no folders or views)
                foreach (SPListItem item in list.Items)
                {
                    // Every item in the list becomes one individual, with no folder or view
                    // filtering.
                    XElement ontoIndividual = OntologyContext.SerializeListItemToOwlXml(ontology, local, item);
                    fileDoc.Root.Add(ontoIndividual);
                }
                return fileDoc;

            }
            return XDocument.Parse("<error>ontology format not supported, need RDF</error>");
        }

        private static XElement SerializeListItemToOwlXml(IOntology ontology, XNamespace local, SPListItem item)
        {

            var owl = (XNamespace)"http://www.w3.org/2002/07/owl#";
            var rdf = (XNamespace)"http://www.w3.org/1999/02/22-rdf-syntax-ns#";

            // create the owl:NamedIndividual element
            var namedIndividual = new XElement(owl + "NamedIndividual");
            // Individuals are identified by the item's absolute SharePoint URL.
            namedIndividual.SetAttributeValue(rdf + "about", SPContext.Current.Site.MakeFullUrl(item.Url));

            // Fields that are not ontology lookup, ontology data or taxonomy fields add nothing.
            foreach (SPField field in item.Fields)
            {
                var onLookup = field as OntologyLookupField;
                var onData = field as OntologyDataField;
                var tax = field as TaxonomyField;

                // If the field is a lookup field, add an object property referring to the URI
                if (onLookup != null)
                {
                    OntologyContext.FillOwlIndividualFromOntologyLookupField(namedIndividual, local, item, onLookup, ontology);

                }

                // if the field is a data field, add a data property
                else if (onData != null)
                {
                    OntologyContext.FillOwlIndividualFromOntologyDataField(namedIndividual, local, item, onData, ontology);
                }

                else if (tax != null)
                {
                    FillOwlIndividualFromTaxonomyField(namedIndividual, item, tax);
                }
            }

            return namedIndividual;
        }

        private static void FillOwlIndividualFromTaxonomyField(XElement namedIndividual, SPListItem item, TaxonomyField tf)
        {
            var rdf = (XNamespace)"http://www.w3.org/1999/02/22-rdf-syntax-ns#";

            // Any value that is not a single TaxonomyFieldValue (including null) emits no
            // rdf:type.
            var value = item[tf.Id] as TaxonomyFieldValue;

            if (null != value)
            {
                // get the current taxonomy session
                var session = new TaxonomySession(SPContext.Current.Site);
                var term = session.GetTerm(new Guid(value.TermGuid));
                string prop;
                // Only terms carrying an "ontology::uri" custom property produce an rdf:type.
                term.CustomProperties.TryGetValue("ontology::uri", out prop);

                if (prop != null)
                {
                    var type = new XElement(rdf + "type");
                    type.SetAttributeValue(rdf + "resource", prop);
                    namedIndividual.Add(type);
                }
            }
        }

        private static void FillOwlIndividualFromOntologyDataField(XElement namedIndividual, XNamespace local,
            SPListItem item, OntologyDataField od, IOntology ontology)
        {
            var fieldValue = item[od.Id];
            if (fieldValue != null)
            {
                var dataProperty = ontology.GetDataProperty(od.PropertyUri);
                // The element name is the last '/' or '#' segment in the local namespace. For
                // example, ".../onto#hasName" gives local:hasName.
                var name = local + dataProperty.Uri.OriginalString.Split(new char[] { '/', '#' }).Last();
                var dataPropEl = new XElement(name, fieldValue);
                namedIndividual.Add(dataPropEl);
            }
        }

        private static void FillOwlIndividualFromOntologyLookupField(XElement namedIndividual, XNamespace local, 
            SPListItem item, OntologyLookupField ol, IOntology ontology)
        {
            var rdf = (XNamespace)"http://www.w3.org/1999/02/22-rdf-syntax-ns#";

            // Any exception is swallowed, so a failing field adds no further elements. Elements
            // added before the failure remain.
            try
            {
                var metadataFieldValue = item[ol.Id];
               
                if (metadataFieldValue != null)
                {
                    // The value must be a string. Any other type throws here and is swallowed.
                    var tokens = OntologyLookupField.ItemSeparatorRegEx.Split((string)metadataFieldValue);
                    foreach (var token in tokens)
                    {
                    var uri = token.Trim();
                    // Blank tokens, such as those from a trailing separator, are skipped.
                    if (!string.IsNullOrEmpty(uri)) 
                    {
                        var objectProperty = ontology.GetObjectProperty(ol.PropertyUri);
                        var name = local + objectProperty.Uri.OriginalString.Split(new char[] { '/', '#' }).Last();
                        var objPropEl = new XElement(name);
                        objPropEl.SetAttributeValue(rdf + "resource", uri);
                        namedIndividual.Add(objPropEl);
                    }
                    }

                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Keys are resource URIs and values are display labels. Later writes overwrite earlier
        /// ones with the same key.
        /// </summary>
        public Dictionary<string, string> GatherIndividualsFromOntologyAndLists(IEnumerable<IClass> range, bool searchLists)
        {
            var optionsDictionary = new Dictionary<string, string>();

            // get the individuals of the range
            var individuals = range.SelectMany(x => x.Members).Distinct();
            // go through all classes in the Property.Range
            foreach (var individual in individuals)
            {
                optionsDictionary[individual.Uri.OriginalString] = individual.Label.ToString();
            }

            // if configured to look for list items, do that as well
            if (searchLists)
            {
                var web = SPContext.Current.Web;
                var listOptions = this.FindListItemsOfOwlClass(web, range);

                foreach (var newMetadataValue in listOptions.Keys)
                {
                    // A list item whose key equals an individual's URI replaces that individual's
                    // label.
                    optionsDictionary[newMetadataValue] = listOptions[newMetadataValue];
                }
            }
            return optionsDictionary;
        }

        /// <summary>
        /// This scans every item of every qualifying list in the web, so cost grows with content
        /// size.
        /// </summary>
        public Dictionary<string, string> FindListItemsOfOwlClass(SPWeb spWeb, IEnumerable<IClass> classes)
        {
            var list_items = new Dictionary<string, string>();

            var uris = classes.Select(x => x.Uri.OriginalString);
            // for every list in the web
            foreach (SPList list in spWeb.Lists)
            {
                // A list qualifies only if its "rdf:type" field is a TaxonomyField.
                if (list.Fields.ContainsField("rdf:type"))
                {
                    // if that list is a metadata field

                    var metadata = list.Fields["rdf:type"] as TaxonomyField;
                    if (metadata != null)
                    {
                        // for every item in that list
                        foreach (SPListItem item in list.Items)
                        {
                            // if the RDF:Types match
                            var session = new TaxonomySession(list.ParentWeb.Site);
                            // Items without a single taxonomy value in "rdf:type" are skipped.
                            var metaVal = item["rdf:type"] as TaxonomyFieldValue;
                            if (metaVal != null)
                            {

                                var term = session.GetTerm(new Guid(metaVal.TermGuid));
                                // Matching is exact string comparison. uris is a deferred query
                                // and is re-evaluated on each test.
                                if (term != null && term.CustomProperties.ContainsKey("ontology::uri") && uris.Contains(term.CustomProperties["ontology::uri"]))
                                {
                                    // add the item to the options
                                    var src = item.Web.ServerRelativeUrl + "/" + item.Url;
                                    // The key is the item's server-relative URL, and the label
                                    // reads "ListTitle: ItemName [TermLabel]".
                                    list_items[src] = string.Format("{0}: {1} [{2}]",
                                        item.ParentList.Title, item.Name, metaVal.Label);
                                }

                            }
                        }
                    }
                }
            }

            return list_items;
        }
    }
}
