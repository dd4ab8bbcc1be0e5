/*
 * Drives the individual-importer page through a Browser against the shared site and checks both
 * the error label it renders and the OWL file it saves. ChooseFile loads the page and fires the
 * file drop-down's postback, and each test then posts further fields on the Browser it returns.
 * All posted field names carry the P prefix. The tests cover an import with language labels,
 * refusal when no file or class is chosen, and files that cannot be loaded or contain no classes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace ProjectRepository.Tests
{
    /// <summary>
    /// Test classes in the same xUnit collection share one SiteFixture instance and do not run in
    /// parallel with each other.
    /// </summary>
    [Collection("Site")]
    public class IndividualImporterWPTests
    {
        /// <summary>
        /// Naming-container prefix for posted field names. The rendered element ids use the same
        /// path with underscores instead, as in the Message pattern.
        /// </summary>
        private const string P = "zone$part$ctl00$";
        private readonly SiteFixture site;
        public IndividualImporterWPTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Returns the text inside the error label span, or an empty string when the label is
        /// missing (the failed match's group value).
        /// </summary>
        private static string Message(string html)
        {
            // The lazy match stops at the first closing span, and Singleline lets it run across
            // the break in a two-line message.
            return Regex.Match(html, "id=\"zone_part_ctl00_errorLabel\"[^>]*>(.*?)</span>", RegexOptions.Singleline).Groups[1].Value;
        }

        private Browser ChooseFile(string name)
        {
            Browser browser = new Browser();
            browser.Get(site.Url + "IndividualImporterWP.aspx");
            // Looks up the option value whose displayed text is the given file name. If no option
            // matches, an empty id is posted.
            string id = Regex.Match(browser.Html, "<option value=\"([^\"]*)\">" + name + "</option>").Groups[1].Value;
            // Posting __EVENTTARGET makes the server treat this post as the drop-down's
            // auto-postback.
            browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", P + "DropDownListFiles" }, { P + "DropDownListFiles", id } });
            return browser;
        }

        [Fact]
        public void AddsIndividualsWithLabelsToTheFile()
        {
            Browser browser = ChooseFile("rivers.owl");
            Assert.Contains("<option value=\"City\">City</option>", browser.Html);
            // Turns on the labels checkbox with its own postback before the import, so the text
            // box is read in columns: name, German label, English label.
            browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", P + "CheckBoxLabels" }, { P + "CheckBoxLabels", "on" } });
            string html = browser.Post(new Dictionary<string, string>
            {
                { P + "ListBoxClasses", "City" }, { P + "TextBoxIndividuals", "Passau\tPassau\tPassau\nWien\tWien\tVienna\nUlm\tUlm\tUlm\nLinz\tLinz\tLinz" },
                { P + "addButton", "Hinzufügen" }
            });
            // Four lines were posted. Three are new and one was already in rivers.owl, so the
            // label reports 3 added and 1 skipped.
            Assert.Equal("3 Individuals wurde/n hinzugefügt<br/>1 Individuals war/en bereits in der Datei vorhanden und wurden nicht hinzugefügt", Message(html));

            XmlDocument saved = new XmlDocument();
            // A fresh Browser reads the stored file, so the assertions see what was written rather
            // than the page's response.
            saved.LoadXml(new Browser().Get(site.Url + "OntologyXMLFiles/rivers.owl"));
            // Single fails if Wien was not written or was written twice.
            XmlElement wien = saved.GetElementsByTagName("owl:NamedIndividual").Cast<XmlElement>().Single(e => e.GetAttribute("rdf:about") == "http://example.org/rivers#Wien");
            Assert.Equal("http://example.org/rivers#City", ((XmlElement)wien.GetElementsByTagName("rdf:type")[0]).GetAttribute("rdf:resource"));
            // For the line Wien, Wien, Vienna the labels come out in column order: German first,
            // then English.
            Assert.Equal(new[] { "de:Wien", "en:Vienna" }, wien.GetElementsByTagName("rdfs:label").Cast<XmlElement>().Select(l => l.GetAttribute("xml:lang") + ":" + l.InnerText));
        }

        [Fact]
        public void MissingFileOrClassIsRefused()
        {
            Browser browser = new Browser();
            browser.Get(site.Url + "IndividualImporterWP.aspx");
            // Posting individuals without picking a file is refused before the class is checked.
            // After a file is chosen, the missing class in ListBoxClasses is refused in turn.
            Assert.Equal("Bitte eine Datei auswählen", Message(browser.Post(new Dictionary<string, string> { { P + "TextBoxIndividuals", "Ulm" }, { P + "addButton", "Hinzufügen" } })));
            browser = ChooseFile("rivers.owl");
            Assert.Equal("Bitte eine Klasse auswählen", Message(browser.Post(new Dictionary<string, string> { { P + "TextBoxIndividuals", "Ulm" }, { P + "addButton", "Hinzufügen" } })));
        }

        [Theory]
        [InlineData("broken.owl", "Die Datei kann nicht geladen werden.")]
        [InlineData("empty.owl", "Die Datei enthält keine gültigen Klassen")]
        public void UnusableFilesAreRefused(string file, string message)
        {
            // The error already appears in the response to the file choice, without posting the
            // add button.
            Assert.Equal(message, Message(ChooseFile(file).Html));
        }
    }
}
