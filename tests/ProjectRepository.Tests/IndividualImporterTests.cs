/*
 * Checks the ontology importer, which adds owl:NamedIndividual elements of a chosen class to an
 * OWL document. It is driven through its file form (path in, output file and log out), its static
 * file and XmlDocument forms, and its class listing. A small OWL text with one ontology, the
 * classes River and City and the individual Donau is the input throughout. The theory breaks that
 * text in one place at a time to check each validation message.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;
using ZALNEVIO.Labs.ProjektRepository.Ontology;

namespace ProjectRepository.Tests
{
    public class IndividualImporterTests
    {
        /// <summary>
        /// Donau already exists as a River, so importing it again counts as a duplicate.
        /// </summary>
        internal const string Owl =
            "<?xml version=\"1.0\"?>\n<rdf:RDF xmlns=\"http://example.org/rivers#\" xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" " +
            "xmlns:rdfs=\"http://www.w3.org/2000/01/rdf-schema#\" xmlns:owl=\"http://www.w3.org/2002/07/owl#\">\n" +
            "  <owl:Ontology rdf:about=\"http://example.org/rivers\"/>\n" +
            "  <owl:Class rdf:about=\"http://example.org/rivers#River\"/>\n" +
            "  <owl:Class rdf:about=\"http://example.org/rivers#City\"/>\n" +
            "  <owl:NamedIndividual rdf:about=\"http://example.org/rivers#Donau\"><rdf:type rdf:resource=\"http://example.org/rivers#River\"/></owl:NamedIndividual>\n" +
            "</rdf:RDF>\n";

        private static XmlDocument Load(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        [Fact]
        public void FileFormAddsNewIndividualsWithLabelsAndLogsTheDuplicate()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string input = Path.Combine(dir, "rivers.owl"), output = Path.Combine(dir, "saved.owl");
            File.WriteAllText(input, Owl);

            IndividualImporter importer = new IndividualImporter(input);
            // Each line holds a name and then optional labels separated by tabs, and both \n and
            // \r\n end a line. Rhein, Elbe and Main are new and Donau is skipped, so 3 are added
            // and 1 is a duplicate.
            importer.CreateNodes("River", "Rhein\tRhein\tRhine\nDonau\tDonau\tDanube\r\nElbe\tElbe\nMain", "\t", output);

            Assert.Equal(3, importer.GetCountAddedIndividuals());
            Assert.Equal(1, importer.GetCountDoubleIndividuals());
            XmlDocument saved = new XmlDocument();
            saved.Load(output);
            XmlNodeList individuals = saved.GetElementsByTagName("owl:NamedIndividual");
            // The existing Donau stays first, and the new individuals follow in input order.
            Assert.Equal(new[] { "Donau", "Rhein", "Elbe", "Main" }, individuals.Cast<XmlElement>().Select(e => e.GetAttribute("rdf:about").Split('#')[1]));
            XmlElement rhein = (XmlElement)individuals[1];
            Assert.Equal("http://example.org/rivers#River", ((XmlElement)rhein.GetElementsByTagName("rdf:type")[0]).GetAttribute("rdf:resource"));
            // The second field becomes a German label and the third an English one, so Elbe gets
            // only its German label and Main gets none.
            Assert.Equal(new[] { "de:Rhein", "en:Rhine" }, rhein.GetElementsByTagName("rdfs:label").Cast<XmlElement>().Select(l => l.GetAttribute("xml:lang") + ":" + l.InnerText));
            Assert.Single(((XmlElement)individuals[2]).GetElementsByTagName("rdfs:label"));
            Assert.Empty(((XmlElement)individuals[3]).GetElementsByTagName("rdfs:label"));

            // The log is read from the working directory, named after today's date and the input
            // file name without extension, and it names the input path for the duplicate.
            string log = File.ReadAllText(DateTime.Now.ToString("yyyy-MM-dd") + "_rivers.log");
            Assert.Contains("Donau ist bereits in der Datei " + input, log);
        }

        [Fact]
        public void StaticFileFormChecksTheClassBeforeImporting()
        {
            string input = Path.GetTempFileName();
            File.WriteAllText(input, Owl);
            // The static form returns true on success and throws with the class name in the
            // message when the class is missing.
            Assert.True(IndividualImporter.createNodes(input, "City", "Ulm", input + ".out"));
            Assert.Contains("rivers#Ulm", File.ReadAllText(input + ".out"));

            IndividualImporterException error = Assert.Throws<IndividualImporterException>(() => IndividualImporter.createNodes(input, "Mountain", "Zugspitze", input + ".out"));
            Assert.Contains("Mountain", error.Message);

            // an anonymous class (no attributes) and a class named by rdf:ID (no rdf:about) are passed over
            File.WriteAllText(input, Owl.Replace("<owl:Class rdf:about=\"http://example.org/rivers#River\"/>",
                "<owl:Class rdf:ID=\"Lake\"/><owl:Class><owl:unionOf rdf:parseType=\"Collection\"/></owl:Class><owl:Class rdf:about=\"http://example.org/rivers#River\"/>"));
            // Classes given by rdf:ID or with no attributes are passed over, so River is still
            // found after them.
            Assert.True(IndividualImporter.createNodes(input, "River", "Isar", input + ".out"));
            Assert.Contains("rivers#Isar", File.ReadAllText(input + ".out"));
        }

        [Fact]
        public void XmlFormAddsIndividualsToTheDocument()
        {
            // Without a delimiter argument ";" is not split, so the whole line becomes one name.
            // Donau is a duplicate, which leaves Donau and the new individual.
            XmlDocument doc = IndividualImporter.createNodes(Load(Owl), "City", "Ulm;Ulm;Ulm\nDonau");
            Assert.Equal(2, doc.GetElementsByTagName("owl:NamedIndividual").Count);
            Assert.Contains("rivers#Ulm;Ulm;Ulm", doc.OuterXml);

            // With ";" as the delimiter, the line yields the name Ulm and two labels.
            doc = IndividualImporter.createNodes(Load(Owl), "City", "Ulm;Ulm;Ulm", ";");
            Assert.Contains("rivers#Ulm\"", doc.OuterXml);
            Assert.Equal(2, doc.GetElementsByTagName("rdfs:label").Count);
        }

        [Fact]
        public void GetClassesListsTheClassNames()
        {
            // Each name is the part of the class's rdf:about after '#', in document order.
            Assert.Equal(new[] { "River", "City" }, IndividualImporter.GetClasses(Load(Owl)));
        }

        [Theory]
        [InlineData("<owl:Ontology rdf:about=\"http://example.org/rivers\"/>", "", "missing 'owl:Ontology'-element")]
        [InlineData("<owl:Class rdf:about=\"http://example.org/rivers#City\"/>", "<owl:Ontology rdf:about=\"http://example.org/other\"/>", "multiple 'owl:Ontology'-elements")]
        [InlineData("owl:Class", "owl:Thing", "There aren't any classes in given xmlDocument")]
        [InlineData("rdf:about=\"http://example.org/rivers\"", "rdf:about=\" \"", "'rdf:about'-attribute is empty")]
        [InlineData("rdf:about=\"http://example.org/rivers\"", "", "'rdf:about'-attribute is missing for 'owl:ontologoy'-element")]
        public void BrokenDocumentsAreRefused(string find, string replacement, string message)
        {
            // Each row replaces one piece of the valid text, for example owl:Class with owl:Thing
            // to leave no classes, and the constructor must refuse it with the exact message.
            XmlDocument doc = Load(Owl.Replace(find, replacement));
            Assert.Equal(message, Assert.Throws<IndividualImporterException>(() => new IndividualImporter(doc)).Message);
        }

        [Fact]
        public void EmptyClassAndTooManyDelimitersAreRefused()
        {
            Assert.Equal("No class is given.", Assert.Throws<IndividualImporterException>(() => IndividualImporter.createNodes(Load(Owl), "", "Ulm")).Message);
            // Four fields need three delimiters, one more than a name plus two labels allows.
            Assert.Equal("There are more than two delimiters", Assert.Throws<IndividualImporterException>(() => IndividualImporter.createNodes(Load(Owl), "City", "a;b;c;d", ";")).Message);
            // Removing City's rdf:about makes GetClasses refuse the document.
            Assert.Equal("No or empty rdf:about-attribute", Assert.Throws<IndividualImporterException>(() => IndividualImporter.GetClasses(Load(Owl.Replace("rdf:about=\"http://example.org/rivers#City\"", "")))).Message);
        }
    }
}
