/*
 * Parses an RDF/XML OWL document into an RdfOntology and holds the lookups that turn its XML into
 * class, property and individual links. Load(Stream) reads the XML, fills an empty owl:Ontology
 * rdf:about from xml:base, and lets the importer append the child elements of imported ontologies
 * to the root. It then builds an entity object by reflection for each OWL element with an
 * identifier, and for each rdf:Description that has an rdf:type. The static helpers take an entity
 * and fill its labels, URIs, superclasses, range, characteristics and annotations. Relative names
 * resolve against the nearest preceding owl:Ontology element, so elements appended from an import
 * resolve against that import's own ontology URI.
 */
namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf {

  using System;
  using System.IO;
  using System.Xml;
  using System.Xml.Linq;
  using System.Collections.Generic;
  using System.Linq;
  using System.Net;
  using System.Globalization;
  using Parsers;
  using Ontology.Helpers;

  public class RdfXmlParser : OntologyParserBase {

    /// <summary>
    /// These namespaces are combined with local names to form the XNames used to match elements and
    /// attributes.
    /// </summary>
    internal static readonly XNamespace OWL = "http://www.w3.org/2002/07/owl#";

    internal static readonly XNamespace RDF = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";

    internal static readonly XNamespace RDFS = "http://www.w3.org/2000/01/rdf-schema#";

    internal static readonly XNamespace XML = "http://www.w3.org/XML/1998/namespace";

    /// <summary>
    /// Dir is prefixed directly to file names, so it must end with a directory separator, as
    /// Load(string) sets it.
    /// </summary>
    abstract class OntologyImporter {
      internal string Dir { get; set; }

      public abstract void ImportOntologies(XDocument doc);
    }

    class FileLoader : OntologyImporter {
      public override void ImportOntologies(XDocument doc) {
        var imports = new Dictionary <string, XDocument> ();
        foreach (var item in doc.Root.Descendants()) {
          var u = item.Name.Namespace.NamespaceName;
          if (item.Name == OWL + "imports")
            u = item.Attribute(RDF + "resource").Value;
          if (!imports.ContainsKey(u)) {
            // The dictionary acts as a set: values stay null and only the keys record which URIs
            // were already tried.
            imports.Add(u, null);
            var p = Dir + u.Substring(u.LastIndexOf('/') + 1).Replace("#", "");
            if (File.Exists(p)) {
              var xd = XDocument.Load(p);
              var imp = xd.Root;
              CorrectOntologyAbout(imp);
              doc.Root.Add(imp.Elements());
            }
          }
        }
      }
    }

    class WebDownloader : OntologyImporter {
      /// <summary>
      /// Each namespace URI used in the document is fetched once into a cache file under Dir, and
      /// it is merged only if its root has an owl:Ontology child.
      /// </summary>
      public override void ImportOntologies(XDocument doc) {
        var imports = new Dictionary <string, XDocument> ();

        // load import for local resources
        var baseUri = doc.Root.Attribute(XML + "base"); {
          // Seeding the document's own base URI, with '#' appended, keeps the local namespace from
          // being downloaded.
          if (baseUri != null)
            imports.Add(AppendFragment(baseUri.Value), null);
        }

        // download other imports
        using (var client = new WebClient()) {
          client.Headers.Add("Accept: application/rdf+xml, application/xml");
          var root = doc.Root;
          foreach (var item in root.Descendants()) {
            var u = item.Name.Namespace.NamespaceName;
            if (!imports.ContainsKey(u)) {
              imports.Add(u, null);
              var p = Dir + MakeSafeFilename(u);
              if (!Directory.Exists(Dir))
                Directory.CreateDirectory(Dir);
              // A cached copy is downloaded again when it is missing or older than 24 hours.
              if (!File.Exists(p) || File.GetLastWriteTime(p) < DateTime.Now.Subtract(new TimeSpan(24, 0, 0)))
                client.DownloadFile(new Uri(u), p);
              var xd = XDocument.Load(p);
              var imp = xd.Root;
              if (imp.Element(OWL + "Ontology") != null) {
                CorrectOntologyAbout(imp);
                doc.Root.Add(imp.Elements());
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// If Load(Stream) is called without Load(string), Dir is null, so the concatenated import
    /// paths resolve against the current working directory.
    /// </summary>
    private OntologyImporter oi;

    public RdfXmlParser() {
      oi = new FileLoader();
    }

    /// <summary>
    /// Every character found in Path.GetInvalidFileNameChars becomes '_'; '/' is always among them,
    /// so URI path separators never reach the file system.
    /// </summary>
    static string MakeSafeFilename(string filename) {
      var c = Path.GetInvalidFileNameChars();
      var cs = filename.ToCharArray();
      var b = filename.ToCharArray();
      for (var i=0; i<cs.Length; i++) {
        if (!c.Contains(cs[i]))
          b[i] = cs[i];
        else
          b[i] = '_';
      }

      return new string(b);
    }

    static string AppendFragment(string uri) {
      if (uri.EndsWith("#", false, CultureInfo.InvariantCulture))
        return uri;
      else
        return uri + "#";
    }

    /// <summary>
    /// Labels with xml:lang are stored under their language, and a label without one is stored as
    /// the default.
    /// </summary>
    internal static LocalizedString GetLabel(XElement node) {
      var ls = new LocalizedString();

      if (node.Element(RDFS + "label") != null) {
        foreach (var label in node.Elements(RDFS + "label")) {
          if (label.Attribute(XML + "lang") != null) {
            var lang = label.Attribute(XML + "lang").Value;
            ls[lang] = label.Value;
          } else {
            ls.Default = label.Value;
          }
        }
      }

      if (node.Attribute(RDF + "about") != null) {
        // #something or http://some.host/path/#something
        var s = node.Attribute(RDF + "about").Value;

        var i = s.LastIndexOf('#'); 
        if (i == -1)
          i = s.LastIndexOf('/');

        i++; // skip separator 
        
        ls.InternalName = s.Substring(i);
      } else 
      if (node.Attribute(RDF + "ID") != null) {
        ls.InternalName = node.Attribute(RDF + "ID").Value;
      } else {
        // Elements without rdf:about or rdf:ID are named by their XML local name.
        ls.InternalName = node.Name.LocalName;
      }
      
      return ls;
    }

    internal static string GetElementUri(XElement node) {
      var uri = "";
      if (node.Attribute(RDF + "about") != null) {
        uri = node.Attribute(RDF + "about").Value;

        if (uri.StartsWith("#", false, CultureInfo.InvariantCulture)) {
          uri = GetLocalOntologyUri(node) + uri.Substring(1);
        }
        else if (string.IsNullOrEmpty(uri)) {
          uri = GetLocalOntologyUri(node);
        }
      } else if (node.Attribute(RDF + "ID") != null) {
        uri = node.Attribute(RDF + "ID").Value;
        uri = GetLocalOntologyUri(node) + uri;
      }
      return uri;
    }

    static string GetLocalOntologyUri(XElement node) {
      // Picks the last root-level owl:Ontology that precedes the node in document order; Last
      // throws InvalidOperationException when none precedes, and a missing rdf:about throws
      // NullReferenceException.
      var item = node.Document.Root.Elements(OWL + "Ontology").Where(x => x.IsBefore(node)).Last();
      return AppendFragment(item.Attribute(RDF + "about").Value);
    }

    static void CorrectOntologyAbout(XElement docToImport) {
      // check if Ontology exists
      // and 
      // check if "about" is empty
      // if "about" is empty
      // then, get the uri from the xml:base attribute of the root
      // if xml:base does not exist, then we cannot handle it.
      if (docToImport.Element(OWL + "Ontology") != null &&
      string.IsNullOrEmpty(docToImport.Element(OWL + "Ontology").Attribute(RDF + "about").Value)) {
        var uri = docToImport.Attribute(XML + "base").Value;
        // Storing the URI with a trailing '#' lets local names be appended to it without a
        // separator.
        docToImport.Element(OWL + "Ontology").Attribute(RDF + "about").Value = AppendFragment(uri);
      }
    }

    internal static void GetAnnotationProperties(RdfEntityBase e) {
      // The property URI is the child's namespace plus local name; a match stores the text typed
      // by the property's first range entry, and any exception, such as an empty range or a
      // malformed URI, skips only that child.
      foreach (var item in e.Node.Elements()) {
        try {
          var ap = e.RdfOntology.GetAnnotationProperty(new Uri(item.Name.NamespaceName + item.Name.LocalName)) as RdfAnnotationProperty;
          if (ap != null && item.Value != null)
            e.annotations[ap] = new RdfValue(item.Value, ap.Range.First());
        } catch {}
      }
    }

    private static string GetQualifiedName(string name, XElement node) {
      if (!name.StartsWith("http://", false, CultureInfo.InvariantCulture)) {
        var uri = GetLocalOntologyUri(node);
        if (name[0] == '#')
          name = name.Substring(1);
        name = AppendFragment(uri) + name;
      }
      return name;
    }

    internal static void GetSuperClasses(RdfClass e) {
      // A direct owl:someValuesFrom child makes its target the only superclass, and the method
      // returns before rdfs:subClassOf is read.
      var parentClass = e.Node.Element(OWL + "someValuesFrom");
      if (parentClass != null) {
        var name = GetQualifiedName(parentClass.Attribute(RDF + "resource").Value, e.Node);
        e.superClasses.Add(e.RdfOntology.GetClass(name));
        return;
      }

      var superClassList = from x in e.Node.Elements(RDFS + "subClassOf")
                           where (x.Attribute(RDF + "resource") != null)
                           select GetQualifiedName(x.Attribute(RDF + "resource").Value, x);
      foreach (var item in superClassList) {
        e.superClasses.Add(e.RdfOntology.GetClass(item));
      }

      // partOfNodes has a parent somewhere in the tree
      var partOfNodes = from x in e.Node.Elements(RDFS + "subClassOf")
                        where (x.Element(OWL + "Restriction") != null)
                        select new { parentClass = x.Element(OWL + "Restriction").Element(OWL + "someValuesFrom"), 
                                     property = x.Element(OWL + "Restriction").Element(OWL + "onProperty"), 
                                     node = x.Element(OWL + "Restriction") };

      foreach (var item in partOfNodes) {
        if (item.parentClass != null && item.property != null) {
          // A restriction contributes a superclass only when it has both owl:onProperty and
          // owl:someValuesFrom; both names are resolved against the restriction element.
          e.superClasses.Add(e.RdfOntology.GetRestrictionClass(GetQualifiedName(item.property.Attribute(RDF + "resource").Value, item.node), GetQualifiedName(item.parentClass.Attribute(RDF + "resource").Value, item.node), item.node));
        }
      }
    }

    internal static void GetInstanceClasses(RdfIndividual e) {
      var instanceClassList = from x in e.Node.Elements(RDF + "type")
                              where (x.Attribute(RDF + "resource") != null)
                              select GetQualifiedName(x.Attribute(RDF + "resource").Value, x);
      // Every rdf:type with rdf:resource is added in document order, and repeated types are added
      // again.
      foreach (var item in instanceClassList) {
        var parentClass = e.RdfOntology.GetClass(item);
        e.instanceOf.Add(parentClass);
      }
    }

    internal static void GetRange(RdfObjectProperty e) {
      var rangeList = from x in e.Node.Elements(RDFS + "range")
                      where (x.Attribute(RDF + "resource") != null)
                      select GetQualifiedName(x.Attribute(RDF + "resource").Value, x);

      // Only the first rdfs:range is used; with none, range keeps its previous value.
      if (rangeList.Count() > 0)
        e.range = e.RdfOntology.GetClass(rangeList.First());
    }

    internal static void GetPropertyCharacteristics(RdfObjectProperty e) {
      var typeList = from x in e.Node.Elements(RDF + "type")
                     where (x.Attribute(RDF + "resource") != null)
                     select GetQualifiedName(x.Attribute(RDF + "resource").Value, x);

      // Resetting to None first keeps a repeated call from accumulating flags.
      e.characteristics = PropertyCharacteristics.None;
      foreach (var item in typeList) {
        e.characteristics |= GetPropertyCharacteristicFromQualifiedName(item);
      }
    }

    static PropertyCharacteristics GetPropertyCharacteristicFromQualifiedName(string item) {
      var s = item.Replace(OWL.NamespaceName, "");
      var t = s.Replace("Property", "");
      return (PropertyCharacteristics) Enum.Parse(PropertyCharacteristics.None.GetType(), t);
    }

    internal static void GetEquivalentClasses(RdfClass e) {
      // Only an owl:Class with rdf:about inside owl:equivalentClass counts, so anonymous class
      // expressions are skipped.
      var equivalentClassesList = from x in e.Node.Elements(OWL + "equivalentClass")
                                  where x.Element(OWL + "Class") != null && x.Element(OWL + "Class").Attribute(RDF + "about") != null
                                  select x.Element(OWL + "Class");

      foreach (var item in equivalentClassesList) {
        string name = null;
        if (item.Attribute(RDF + "about") != null) {
          name = item.Attribute(RDF + "about").Value;
        }
        if (name != null) {
          e.equivalentClasses.Add(e.RdfOntology.GetClass(GetQualifiedName(name, item)));
        }
      }
    }

    public override IOntology Load(string filename) {
      oi.Dir = Path.GetDirectoryName(filename) + Path.DirectorySeparatorChar;
      return base.Load(filename);
    }

    public override IOntology Load(Stream instream) {
      // DTDs are allowed so entity declarations expand, a null XmlResolver stops external
      // resources from being fetched, and entity expansion is capped at 10,000,000 characters.
      var r = XmlReader.Create(instream, new XmlReaderSettings() { ProhibitDtd = false, XmlResolver = null, MaxCharactersFromEntities = 10000000 });
      var d = XDocument.Load(r);
      var root = d.Root;

      // Runs before the imports are merged so the document's own ontology URI is set for relative
      // name resolution.
      CorrectOntologyAbout(root);

      oi.ImportOntologies(d);

      // The first root-level owl:Ontology is the document's own, since imported elements are
      // appended after it.
      var ontology = new RdfOntology(root.Element(OWL + "Ontology"));

      // Parse all owl tags having a rdf:about or rdf:ID attribute
      var itemList = from x in root.Descendants()
                     where x.Name.Namespace == OWL && (x.Attribute(RDF + "about") != null || x.Attribute(RDF + "ID") != null)
                     select x;

      foreach (var item in itemList) {
        // owl:Class maps to RdfClass and owl:ObjectProperty to RdfObjectProperty; a local name
        // with no matching type gives null and is skipped, and RdfOntology is skipped because it
        // was created above.
        var classname = "ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf.Rdf" + item.Name.LocalName;
        var owlType = Type.GetType(classname);
        if (owlType != null && owlType != typeof(RdfOntology)) {
          // Each type needs a constructor taking the element and the ontology; the created object
          // is not kept here.
          Activator.CreateInstance(owlType, item, ontology);
        }
      }

      // Parse all tags that have description!!! :p
      var DescriptionList = from x in root.Descendants()
                            where x.Name == RDF + "Description"
                            select x;

      foreach (var item in DescriptionList) {
        // Parse rdf:Description where the type is a owl type
        var typeEl = item.Element(RDF + "type");
        if (typeEl != null) {
          // Only the first rdf:type is read, and it must carry rdf:resource or a
          // NullReferenceException is thrown.
          var type = typeEl.Attribute(RDF + "resource").Value;
          var i = Math.Max(type.LastIndexOf('#'), type.LastIndexOf('/')) + 1;

          type = String.Format(CultureInfo.InvariantCulture, "{{{0}}}{1}", type.Substring(0, i), type.Substring(i));

          XName name = type;
          string classname = "ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf.Rdf" + name.LocalName;
          var owlType = Type.GetType(classname);
          if (owlType != null) {
            Activator.CreateInstance(owlType, item, ontology);
          }
        }
      }

      return ontology;
    }
  }
}
