/*
 * Drives the ontology workflow end to end: uploading an OWL file, building a term-store taxonomy
 * and a document library from it, adding items through the library's form, and exporting the
 * library back as RDF/XML. Lakes is the shared test ontology. Its VERSION placeholder is filled in
 * by Upload, so a re-upload can be told apart. MakeLibrary builds the library and its two items
 * once per process, and callers in this file and in OntologyImportTests rely on those items and
 * their IDs. Every interaction is a form post with field names under P, or a GET whose HTML is
 * matched with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace ProjectRepository.Tests
{
    [Collection("Site")]
    public class OntologyFeatureTests
    {
        private const string P = "zone$part$ctl00$";
        /// <summary>
        /// Three classes (Water; Lake as a subclass of Water; Town), two object properties
        /// (functional liesNear with range Town, and feeds with range Water), one datatype property
        /// (depth) and two individuals (Konstanz as a Town, Rhein as a Water). VERSION is replaced
        /// before upload.
        /// </summary>
        internal const string Lakes = "<?xml version=\"1.0\"?>\n<rdf:RDF xmlns=\"http://example.org/lakes#\" xml:base=\"http://example.org/lakes\" xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" " +
            "xmlns:rdfs=\"http://www.w3.org/2000/01/rdf-schema#\" xmlns:owl=\"http://www.w3.org/2002/07/owl#\">\n" +
            "<owl:Ontology rdf:about=\"http://example.org/lakes\"><rdfs:label xml:lang=\"en\">Lakes</rdfs:label><owl:versionInfo>VERSION</owl:versionInfo><rdfs:comment>Lakes and their towns</rdfs:comment></owl:Ontology>\n" +
            "<owl:ObjectProperty rdf:about=\"http://example.org/lakes#liesNear\"><rdf:type rdf:resource=\"http://www.w3.org/2002/07/owl#FunctionalProperty\"/><rdfs:label xml:lang=\"en\">lies near</rdfs:label><rdfs:range rdf:resource=\"http://example.org/lakes#Town\"/></owl:ObjectProperty>\n" +
            "<owl:ObjectProperty rdf:about=\"http://example.org/lakes#feeds\"><rdfs:label xml:lang=\"en\">feeds</rdfs:label><rdfs:range rdf:resource=\"http://example.org/lakes#Water\"/></owl:ObjectProperty>\n" +
            "<owl:DatatypeProperty rdf:about=\"http://example.org/lakes#depth\"><rdfs:label xml:lang=\"en\">depth</rdfs:label></owl:DatatypeProperty>\n" +
            "<owl:Class rdf:about=\"http://example.org/lakes#Water\"><rdfs:label xml:lang=\"de\">Gewässer</rdfs:label><rdfs:label xml:lang=\"en\">Water</rdfs:label></owl:Class>\n" +
            "<owl:Class rdf:about=\"http://example.org/lakes#Lake\"><rdfs:label xml:lang=\"de\">See</rdfs:label><rdfs:label xml:lang=\"en\">Lake</rdfs:label><rdfs:subClassOf rdf:resource=\"http://example.org/lakes#Water\"/></owl:Class>\n" +
            "<owl:Class rdf:about=\"http://example.org/lakes#Town\"><rdfs:label xml:lang=\"de\">Stadt</rdfs:label><rdfs:label xml:lang=\"en\">Town</rdfs:label></owl:Class>\n" +
            "<owl:NamedIndividual rdf:about=\"http://example.org/lakes#Konstanz\"><rdf:type rdf:resource=\"http://example.org/lakes#Town\"/><rdfs:label xml:lang=\"de\">Konstanz</rdfs:label><rdfs:label xml:lang=\"en\">Constance</rdfs:label></owl:NamedIndividual>\n" +
            "<owl:NamedIndividual rdf:about=\"http://example.org/lakes#Rhein\"><rdf:type rdf:resource=\"http://example.org/lakes#Water\"/><rdfs:label xml:lang=\"de\">Rhein</rdfs:label><rdfs:label xml:lang=\"en\">Rhine</rdfs:label></owl:NamedIndividual>\n" +
            "</rdf:RDF>\n";

        /// <summary>
        /// Static because xUnit makes a new instance per test. The lock and flag let the setup run
        /// once, even when called from several test classes.
        /// </summary>
        private static readonly object setupLock = new object();
        private static bool libraryMade;
        private readonly SiteFixture site;
        public OntologyFeatureTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Uploading again under the same file name replaces the stored lakes.owl, as
        /// UploadDescribesTheFileAndReplacesIt checks.
        /// </summary>
        internal static void Upload(SiteFixture site, string version)
        {
            Browser browser = new Browser();
            browser.Get(site.Url + "OntologyUploadWP.aspx");
            browser.PostFile(new Dictionary<string, string> { { P + "Button1", "Hochladen" } }, P + "FileUpload1", "lakes.owl", Lakes.Replace("VERSION", version));
        }

        /// <summary>Uploads lakes.owl, makes the library "Lakes library" from it (object properties and rdf:type) and adds
        /// Bodensee (Gewässer) and Untersee (See, lies near Konstanz, feeds Rhein and Bodensee) through its form, once.</summary>
        internal static void MakeLibrary(SiteFixture site)
        {
            lock (setupLock)
            {
                // Every call after the first returns here, so the library keeps exactly the two
                // items added below.
                if (libraryMade) return;
                Upload(site, "1.0");
                Browser browser = new Browser();
                browser.Get(site.Url + "TaxonomyCreatorWP.aspx");
                // Selects lakes.owl and uses Button3 to move to the library step.
                browser.Post(new Dictionary<string, string> { { P + "OntologyRadioButtonList", "lakes.owl" }, { P + "Button3", "x" } });
                // The first data-property box (depth) is posted with a null value, and the
                // resulting view has no depth column. CbxAddTypeRelation adds the rdf:type column.
                browser.Post(new Dictionary<string, string> { { P + "TextBox1", "Lakes library" }, { P + "DataPropertyCheckBoxList$0", null }, { P + "CbxAddTypeRelation", "on" }, { P + "Button2", "x" } });
                NewItem(site, "Bodensee", "Gewässer", new Dictionary<string, string>());
                // Bodensee is added first, so Untersee gets ID 2. Its feeds value lists two
                // options separated by '|': the Rhein term and the Bodensee document. The umlaut
                // is written as an HTML entity because it is matched against raw option text.
                NewItem(site, "Untersee", "See", new Dictionary<string, string> { { "field_liesnear$ctl00$ItemList", "Konstanz" }, { "field_feeds$ctl00$ItemList", "Rhein|Lakes library: bodensee.txt [Gew&#228;sser]" } });
                libraryMade = true;
            }
        }

        /// <summary>
        /// Opens the library's new-item form, fills in title, file name and rdf:type, and sets each
        /// lookup by its displayed option text before saving.
        /// </summary>
        private static Browser NewItem(SiteFixture site, string title, string type, IDictionary<string, string> lookups)
        {
            Browser browser = new Browser();
            browser.Get(site.Url + "Lakes library/Forms/AllDocuments.aspx");
            // The New-mode link is read from the AllDocuments page. HtmlDecode turns the href's
            // entities back into a usable URL.
            browser.Get(site.Url + WebUtility.HtmlDecode(Regex.Match(browser.Html, "href=\"/([^\"]*Mode=New)\"").Groups[1].Value));
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "field_Title$ctl00$TextField", title }, { "field_FileLeafRef$ctl00$TextField", title.ToLowerInvariant() + ".txt" },
                { "field_rdftype$ctl00$Terms", Regex.Match(browser.Html, "<option value=\"(" + type + "\\|[^\"]*)\"").Groups[1].Value }, { "save", "Save" }
            };
            foreach (KeyValuePair<string, string> lookup in lookups)
                values[lookup.Key] = string.Join("\0", lookup.Value.Split('|').Select(text => Regex.Match(browser.Html, "<option value=\"([^\"]*)\">" + Regex.Escape(text) + "</option>").Groups[1].Value));
            browser.Post(values);
            return browser;
        }

        /// <summary>
        /// The description column reads "Desc: " + versionInfo + " \r\n " + comment. Re-uploading
        /// 1.1 changes both the description and the stored file.
        /// </summary>
        [Fact]
        public void UploadDescribesTheFileAndReplacesIt()
        {
            MakeLibrary(site);
            Assert.Contains("<td>lakes.owl</td><td>Desc: 1.0 \r\n Lakes and their towns</td>", new Browser().Get(site.Url + "OntologyXMLFiles/Forms/AllDocuments.aspx"));
            Upload(site, "1.1");
            Assert.Contains("<td>lakes.owl</td><td>Desc: 1.1 \r\n Lakes and their towns</td>", new Browser().Get(site.Url + "OntologyXMLFiles/Forms/AllDocuments.aspx"));
            Assert.Contains("<owl:versionInfo>1.1</owl:versionInfo>", new Browser().Get(site.Url + "OntologyXMLFiles/lakes.owl"));
        }

        /// <summary>
        /// Ponds has no xml:base, no versionInfo and no classes. The version slot in the
        /// description stays empty, which gives the double space, and the export still returns an
        /// RDF root element.
        /// </summary>
        [Fact]
        public void OntologyWithoutVersionInfoOrBaseIsUploadedAndExported()
        {
            Browser browser = new Browser();
            browser.Get(site.Url + "OntologyUploadWP.aspx");
            browser.PostFile(new Dictionary<string, string> { { P + "Button1", "Hochladen" } }, P + "FileUpload1", "ponds.owl",
                "<?xml version=\"1.0\"?>\n<rdf:RDF xmlns=\"http://example.org/ponds#\" xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns:rdfs=\"http://www.w3.org/2000/01/rdf-schema#\" xmlns:owl=\"http://www.w3.org/2002/07/owl#\">\n" +
                "<owl:Ontology rdf:about=\"http://example.org/ponds\"><rdfs:comment>Ponds</rdfs:comment></owl:Ontology>\n" +
                "<owl:DatatypeProperty rdf:about=\"http://example.org/ponds#depth\"><rdfs:label xml:lang=\"en\">depth</rdfs:label></owl:DatatypeProperty>\n</rdf:RDF>\n");
            Assert.Contains("<td>ponds.owl</td><td>Desc:  \r\n Ponds</td>", new Browser().Get(site.Url + "OntologyXMLFiles/Forms/AllDocuments.aspx"));

            browser.Get(site.Url + "TaxonomyCreatorWP.aspx");
            browser.Post(new Dictionary<string, string> { { P + "OntologyRadioButtonList", "ponds.owl" }, { P + "Button3", "x" } });
            browser.Post(new Dictionary<string, string> { { P + "TextBox1", "Ponds" }, { P + "Button2", "x" } });
            Assert.Equal("{http://www.w3.org/1999/02/22-rdf-syntax-ns#}RDF", XElement.Parse(new Browser().Get(site.Url + "_vti_bin/OntologyXmlExport.svc/ExportByName?listname=Ponds")).Name.ToString());
        }

        /// <summary>
        /// Checks the taxonomy built from lakes.owl in the term store: group Lakes, term set
        /// Classes, the class tree, labels per language and the ontology URI stored on each term.
        /// </summary>
        [Fact]
        public void TaxonomyHoldsTheClassTreeWithLabelsAndUris()
        {
            MakeLibrary(site);
            string store = new Browser().Get(site.Url + "TermStore.aspx");
            // Cuts the page at the Lakes group heading so other groups cannot satisfy the
            // patterns.
            string lakes = store.Substring(store.IndexOf("<h2 class=\"group\">Lakes</h2>"));
            Assert.Matches("^<h2 class=\"group\">Lakes</h2>\\s*<h3 class=\"termset\">Classes</h3>", lakes);
            // Labels are keyed by LCID: 127 invariant, 1031 German, 1033 English. The invariant
            // label repeats the German one. Lake is nested in a list inside Water, following
            // subClassOf. The guid value must be 36 characters.
            Assert.Matches("<li class=\"term\">Gew&#228;sser \\[ 127:Gew&#228;sser 1031:Gew&#228;sser 1033:Water \\] ontology::uri=http://example.org/lakes#Water ontology::guid=[0-9a-f-]{36}<ul><li class=\"term\">See \\[ 127:See 1031:See 1033:Lake \\] ontology::uri=http://example.org/lakes#Lake", lakes);
            Assert.Contains("<li class=\"term\">Stadt [ 127:Stadt 1031:Stadt 1033:Town ] ontology::uri=http://example.org/lakes#Town", lakes);

            Browser browser = new Browser();
            browser.Get(site.Url + "TaxonomyCreatorWP.aspx");
            // Button1 builds the taxonomy from lakes.owl again. Town still appears once in the
            // Lakes group, so rebuilding adds no duplicate terms.
            browser.Post(new Dictionary<string, string> { { P + "OntologyRadioButtonList", "lakes.owl" }, { P + "Button1", "x" } });
            store = new Browser().Get(site.Url + "TermStore.aspx");
            Assert.Single(Regex.Matches(store.Substring(store.IndexOf("<h2 class=\"group\">Lakes</h2>")), "ontology::uri=http://example.org/lakes#Town"));
        }

        /// <summary>
        /// Checks the library made by MakeLibrary: the columns of its ontology view, a
        /// single-select field for the functional liesNear and a multi-select field for feeds, how
        /// lookup values are displayed, and both export endpoints.
        /// </summary>
        [Fact]
        public void LibraryGetsLookupsTypeAndOntologyView()
        {
            MakeLibrary(site);
            string view = new Browser().Get(site.Url + "Lakes library/Forms/ontologyLakes.aspx");
            Assert.Contains("<h1>Lakes library: ontology::Lakes</h1><table border=\"1\"><tr><th>Name</th><th>lies near</th><th>feeds</th><th>rdf:type</th>", view);
            string form = new Browser().Get(site.Url + "Lakes library/NewForm.aspx");
            Assert.Contains("<select name=\"field_liesnear$ctl00$ItemList\" size=\"6\"", form);
            Assert.Contains("<select name=\"field_feeds$ctl00$ItemList\" multiple=\"multiple\" size=\"6\"", form);
            Browser browser = new Browser();
            // ID 2 is Untersee, the second item MakeLibrary adds.
            browser.Get(site.Url + "Lakes library/DispForm.aspx?ID=2");
            Assert.Contains("<a href=\"http://example.org/lakes#Konstanz\">Konstanz</a>", browser.Html);
            // A term value links to its ontology URI, and a library item links to its display
            // form. Both values of the multi-valued feeds field appear, separated by a comma.
            Assert.Matches("<a href=\"http://example.org/lakes#Rhein\">Rhein</a>, <a href=\"/Lakes library/DispForm.aspx\\?ID=\\d+\">bodensee.txt</a>", browser.Html);
            Assert.Contains("<td><a href=\"http://example.org/lakes#Konstanz\">Konstanz</a></td>", new Browser().Get(site.Url + "Lakes library/Forms/ontologyLakes.aspx"));

            // The list GUID is scraped from the view page so the export can also be addressed by
            // id.
            string listId = Regex.Match(view, "List=\\{([^}]*)\\}").Groups[1].Value;
            // Export by name and export by GUID must give the same Untersee element.
            foreach (string export in new[] { "ExportByName?listname=Lakes%20library", "ExportByGuid?listid=" + listId })
            {
                XElement rdf = XElement.Parse(new Browser().Get(site.Url + "_vti_bin/OntologyXmlExport.svc/" + export));
                XElement untersee = rdf.Elements("{http://www.w3.org/2002/07/owl#}NamedIndividual").Single(e => (string)e.Attribute("{http://www.w3.org/1999/02/22-rdf-syntax-ns#}about") == site.Url + "Lakes library/untersee.txt");
                // Each child element is one property value, in the order liesNear, feeds, feeds,
                // type. A term value exports its ontology URI, and the library item exports a
                // path.
                Assert.Equal(new[] { "liesNear http://example.org/lakes#Konstanz", "feeds http://example.org/lakes#Rhein", "feeds //Lakes library/bodensee.txt", "type http://example.org/lakes#Lake" },
                    untersee.Elements().Select(e => e.Name.LocalName + " " + (string)e.Attribute("{http://www.w3.org/1999/02/22-rdf-syntax-ns#}resource")));
            }
        }
    }
}
