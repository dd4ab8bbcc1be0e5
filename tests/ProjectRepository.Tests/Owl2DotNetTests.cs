/*
 * Loads an OWL ontology written in RDF/XML from rivers.owl and checks the classes, properties,
 * individuals, labels and annotations the parser builds from it. Each test parses the file again
 * through Rivers. The Class helper turns a local name into a URI under the Ns namespace and looks
 * that URI up in the ontology. The last test writes an edited copy and a second file into a new
 * temporary directory. It checks that an imported file and a typed rdf:Description are read, and
 * that loading the same text from a stream does not yield the imported class.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf;

namespace ProjectRepository.Tests
{
    public class Owl2DotNetTests
    {
        private const string Ns = "http://example.org/rivers#";
        /// <summary>
        /// Resolved against the application base directory, not the working directory, so
        /// rivers.owl must be copied to the test output folder.
        /// </summary>
        private static readonly string RiversFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rivers.owl");

        private static IOntology Rivers()
        {
            return new RdfXmlParser().Load(RiversFile);
        }

        /// <summary>
        /// An unknown URI makes GetClass throw KeyNotFoundException, as the last test expects, so a
        /// wrong local name fails here rather than returning null.
        /// </summary>
        private static IClass Class(IOntology ontology, string name)
        {
            return ontology.GetClass(new Uri(Ns + name));
        }

        [Fact]
        public void LoadsTheOntologyFromAFile()
        {
            IOntology ontology = Rivers();

            Assert.Equal("Rivers", ontology.Label["en"]);
            // Only direct subclasses of Thing are listed: River sits below Water and so is absent;
            // sorting by name keeps the assertion independent of parse order.
            Assert.Equal(new[] { "City", "Stream", "Water" }, ontology.Thing.SubClasses.Select(c => c.Label.InternalName).OrderBy(n => n));
            Assert.Contains(Class(ontology, "River"), Class(ontology, "Water").SubClasses);
            IObjectProperty flowsInto = ontology.GetObjectProperty(new Uri(Ns + "flowsInto"));
            Assert.Equal(new[] { Class(ontology, "Water") }, flowsInto.Range);
            // Compared by equality, so flowsInto must carry Functional and no other
            // characteristic.
            Assert.Equal(PropertyCharacteristics.Functional, flowsInto.Characteristics);
            Assert.Equal(new[] { "length" }, ontology.DataProperties.Select(p => p.Label.ToString()));
            Assert.Equal(Ns + "length", ontology.GetDataProperty(new Uri(Ns + "length")).Uri.OriginalString);
            IIndividual donau = ontology.GetIndividual(new Uri(Ns + "Donau"));
            // Exactly two individuals: Donau and Ulm, the members checked in the restriction test.
            Assert.Equal(2, ontology.Individuals.Count());
            Assert.Equal(new[] { Class(ontology, "River") }, donau.InstanceOf);
            Assert.Equal("Danube", donau.Label[new CultureInfo("en-GB")]);
            Assert.Equal("Donau", donau.Label["de"]);
            // Annotations are picked by the default label of their annotation property, not by its
            // URI.
            Assert.Equal("1.0", ontology.Annotations.First(a => a.Key.Label.Default == "versionInfo").Value.Value);
            Assert.Equal("Rivers and the cities on them.", ontology.Annotations.First(a => a.Key.Label.Default == "comment").Value.Value);
        }

        [Fact]
        public void RestrictionsPutTheClassBelowTheRestrictedClass()
        {
            IOntology ontology = Rivers();
            // The "flowsThrough some City" restriction is read as an anonymous class that is
            // City's only subclass, and River is placed below it.
            IClass restriction = Class(ontology, "City").SubClasses.Single();
            Assert.Equal("flowsThrough some City", restriction.Label.InternalName);
            Assert.Equal(new[] { Class(ontology, "River") }, restriction.SubClasses);
            Assert.Equal(new[] { "Donau" }, Class(ontology, "River").Members.Select(i => i.Label.InternalName));
            Assert.Equal(new[] { "Ulm" }, Class(ontology, "City").Members.Select(i => i.Label.InternalName));
            // EquivalentClasses is read from the concrete RdfClass, so Class must return that type
            // for the cast to succeed.
            Assert.Equal(new[] { Class(ontology, "River") }, ((RdfClass)Class(ontology, "Stream")).EquivalentClasses);
            Assert.Equal(PropertyCharacteristics.None, ontology.GetObjectProperty(new Uri(Ns + "flowsThrough")).Characteristics);
        }

        [Fact]
        public void LabelsFallBackFromCultureToDefaultToName()
        {
            IClass water = Class(Rivers(), "Water");
            // Enumerating a label yields its cultures, here de before en.
            Assert.Equal(new[] { "de", "en" }, water.Label.Select(c => c.Name));
            Assert.Equal("Gewässer", water.Label[new CultureInfo("de-AT")]);
            // fr-FR has no label of its own and gets the default text, which for Water is the
            // German one.
            Assert.Equal("Gewässer", water.Label[new CultureInfo("fr-FR")]);
            // Matches against every localized value, so both the German and the English text
            // count.
            Assert.True(water.Label.ContainsLocalizedString("Gewässer"));
            Assert.True(water.Label.ContainsLocalizedString("Water"));
            Assert.False(water.Label.ContainsLocalizedString("Sea"));
            IAnnotationProperty comment = Rivers().AnnotationProperties.Single(a => a.Uri.Fragment == "#comment");
            Assert.Equal("comment", comment.Label.ToString());
        }

        [Fact]
        public void TypedDescriptionsAndImportedFilesAreRead()
        {
            // A new GUID-named directory keeps the imported file beside main.owl and apart from
            // other runs.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "cities"),
                "<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns:owl=\"http://www.w3.org/2002/07/owl#\">" +
                "<owl:Ontology rdf:about=\"http://example.org/cities\"/><owl:Class rdf:about=\"#Capital\"/></rdf:RDF>");
            // Replace changes nothing if rivers.owl lacks these exact tags, and the assertions
            // below would then fail. The imports element is put before versionInfo so that it
            // lands in the ontology header. Lake is typed as owl:Class through rdf:type rather
            // than by its element name.
            string main = File.ReadAllText(RiversFile)
                .Replace("<owl:versionInfo>", "<owl:imports rdf:resource=\"http://example.org/cities\"/><owl:versionInfo>")
                .Replace("</rdf:RDF>", "<rdf:Description rdf:about=\"#Lake\"><rdf:type rdf:resource=\"http://www.w3.org/2002/07/owl#Class\"/>" +
                    "<rdfs:subClassOf rdf:resource=\"#Water\"/></rdf:Description></rdf:RDF>");
            File.WriteAllText(Path.Combine(dir, "main.owl"), main);

            IOntology fromFile = new RdfXmlParser().Load(Path.Combine(dir, "main.owl"));
            // "#Capital" is resolved against the imported ontology's own base URI, not the rivers
            // namespace.
            Assert.NotNull(fromFile.GetClass(new Uri("http://example.org/cities#Capital")));
            Assert.Contains(Class(fromFile, "Lake"), Class(fromFile, "Water").SubClasses);

            // The same text, read from a stream, does not produce the imported class, so the
            // lookup throws.
            IOntology fromStream = new RdfXmlParser().Load(new MemoryStream(Encoding.UTF8.GetBytes(main)));
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => fromStream.GetClass(new Uri("http://example.org/cities#Capital")));
        }
    }
}
