/*
 * Covers the search, list-conversion, CSV-import and feature-activation pages, all driven by
 * Browser posts that use option values scraped from the rendered selects. Options turns one select
 * into a map from displayed text to value, Names reads the first cell of each view row, and Search
 * posts a CAML query. The first three tests use the Lakes library from
 * OntologyFeatureTests.MakeLibrary and build new libraries from lakes.owl. The last test activates
 * and deactivates the site feature.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace ProjectRepository.Tests
{
    [Collection("Site")]
    public class OntologyImportTests
    {
        private const string P = "zone$part$ctl00$";
        private readonly SiteFixture site;
        public OntologyImportTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Maps the displayed text of each option in the named select to its value. When a text
        /// appears twice, the first value wins. The select name is escaped because it contains '$'.
        /// </summary>
        private static Dictionary<string, string> Options(string html, string select)
        {
            string list = Regex.Match(html, "<select name=\"" + Regex.Escape(select) + "\".*?</select>", RegexOptions.Singleline).Value;
            return Regex.Matches(list, "<option[^>]*value=\"([^\"]*)\">([^<]*)</option>").Cast<Match>().GroupBy(m => m.Groups[2].Value).ToDictionary(g => g.Key, g => g.First().Groups[1].Value);
        }

        private static string[] Names(string viewPage)
        {
            // Only rows whose first cell directly follows the opening tr are counted, so header
            // rows are skipped.
            return Regex.Matches(viewPage, "<tr><td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>
        /// camlData carries the CAML query. The submit field makes the server run the search.
        /// </summary>
        private string Search(Browser browser, string caml)
        {
            return browser.Post(new Dictionary<string, string> { { P + "camlData", caml }, { P + "submitBtn", "Suchen" } });
        }

        [Fact]
        public void SearchKeepsPersonalViewsWithHistoryAndPublicViews()
        {
            OntologyFeatureTests.MakeLibrary(site);
            Browser browser = new Browser();
            string page = browser.Get(site.Url + "OntologySearchWP.aspx?TargetList=Lakes%20library&PersonalViewName=My%20lakes&KeepHistory=2");
            // The fieldData hidden field holds HTML-encoded JSON that describes each searchable
            // field, its choices and the comparisons it allows.
            string data = WebUtility.HtmlDecode(Regex.Match(page, "name=\"zone\\$part\\$ctl00\\$fieldData\" value=\"([^\"]*)\"").Groups[1].Value);
            // liesnear is offered as a Note field with Konstanz as its only choice, and only
            // Contains is allowed.
            Assert.Contains("\"liesnear\":{\"label\":\"lies near\",\"type\":\"Note\",\"choices\":[{\"label\":\"Konstanz\",\"value\":\"http://example.org/lakes#Konstanz\"}],\"validComparisons\":[\"Contains\"]}", data);
            Assert.Empty(Names(new Browser().Get(site.Url + "Lakes library/Forms/Mylakes.aspx")).Where(n => n == "untersee.txt" || n == "bodensee.txt").Except(new[] { "untersee.txt", "bodensee.txt" }));

            const string near = "<Contains><FieldRef Name=\"liesnear\" /><Value Type=\"Note\">http://example.org/lakes#Konstanz</Value></Contains>";
            const string boden = "<Contains><FieldRef Name=\"FileLeafRef\" /><Value Type=\"File\">boden</Value></Contains>";
            // The search redirects to the personal view Mylakes.aspx.
            Assert.Equal(new[] { "untersee.txt" }, Names(Search(browser, near)));
            Assert.Contains("Lakes library/Forms/Mylakes.aspx?PageView=Personal", browser.Location);
            // The search page is loaded again before each search so the form is posted fresh.
            browser.Get(site.Url + "OntologySearchWP.aspx?TargetList=Lakes%20library&PersonalViewName=My%20lakes&KeepHistory=2");
            Assert.Equal(new[] { "bodensee.txt" }, Names(Search(browser, boden)));
            browser.Get(site.Url + "OntologySearchWP.aspx?TargetList=Lakes%20library&PersonalViewName=My%20lakes&KeepHistory=2");
            Assert.Equal(new[] { "untersee.txt" }, Names(Search(browser, near)));
            // With KeepHistory=2 the earlier results shift to numbered views. After searches near,
            // boden, near: Mylakes shows untersee, Mylakes1 shows bodensee (one back), Mylakes2
            // shows untersee (two back).
            Assert.Equal(new[] { "bodensee.txt" }, Names(new Browser().Get(site.Url + "Lakes library/Forms/Mylakes1.aspx")));
            Assert.Equal(new[] { "untersee.txt" }, Names(new Browser().Get(site.Url + "Lakes library/Forms/Mylakes2.aspx")));

            browser.Get(site.Url + "OntologySearchWP.aspx?TargetList=Lakes%20library&PersonalViewName=My%20lakes&KeepHistory=2");
            // With CreatePublicView on, the result is saved as a public view named from
            // PublicViewName with the space dropped: "Boden lakes" becomes Bodenlakes.aspx.
            string view = browser.Post(new Dictionary<string, string> { { P + "camlData", boden }, { P + "CreatePublicView", "on" }, { P + "PublicViewName", "Boden lakes" }, { P + "submitBtn", "Suchen" } });
            Assert.EndsWith("Lakes library/Forms/Bodenlakes.aspx", browser.Location);
            Assert.Equal(new[] { "bodensee.txt" }, Names(view));
        }

        [Fact]
        public void ConversionCopiesItemsWithLookupsMatchedByLabel()
        {
            OntologyFeatureTests.MakeLibrary(site);
            Browser browser = new Browser();
            browser.Get(site.Url + "TaxonomyCreatorWP.aspx");
            // The new library gets no type column and no data-property field choices.
            browser.Post(new Dictionary<string, string> { { P + "OntologyRadioButtonList", "lakes.owl" }, { P + "Button3", "x" } });
            // the library's title "Lakes: copy" differs from its URL name "Lakes copy"
            browser.Post(new Dictionary<string, string> { { P + "TextBox1", "Lakes: copy" }, { P + "Button2", "x" } });
            // Source and target lists are offered in DropDownList1 and chosen by displayed title.
            Dictionary<string, string> lists = Options(browser.Get(site.Url + "OntoImportWP.aspx"), P + "DropDownList1");
            Assert.DoesNotContain("Web Part Gallery", lists.Keys);
            browser.Post(new Dictionary<string, string> { { P + "DropDownList1", lists["OntologyXMLFiles"] }, { P + "DropDownList2", lists["Lakes: copy"] }, { P + "Button1", "x" } });
            // Button1 selects the source and target lists, then Button2 runs the copy.
            browser.Post(new Dictionary<string, string> { { P + "Button2", "x" } });
            string[] copied = Names(new Browser().Get(site.Url + "Lakes copy/Forms/ontologyLakes.aspx"));
            // The first four files come in upload order. The whole copy must match the source
            // library's listing.
            Assert.Equal(new[] { "rivers.owl", "broken.owl", "empty.owl", "lakes.owl" }, copied.Take(4));
            Assert.Equal(Names(new Browser().Get(site.Url + "OntologyXMLFiles/Forms/AllDocuments.aspx")), copied);
            // A file that is not XML is still copied byte for byte.
            Assert.Equal("this is no XML", new Browser().Get(site.Url + "Lakes copy/broken.owl"));
            // ListRandomWebPart names a list by its URL name
            Assert.Contains("<td>broken.owl</td>", new Browser().Get(site.Url + "ListRandomWebPart.aspx?ListName=Lakes%20copy&NumberOfShownItems=10"));

            // For Rivers → Lakes library the page renders mapping selects: s for source columns, t
            // for target columns, one pair per index.
            string html = browser.Post(new Dictionary<string, string> { { P + "DropDownList1", lists["Rivers"] }, { P + "DropDownList2", lists["Lakes library"] }, { P + "Button1", "x" } });
            Dictionary<string, string> source = Options(html, P + "dropDown_s0"), target = Options(html, P + "dropDown_t0");
            // The target offers only the two lookup columns, after an empty choice.
            Assert.Equal(new[] { "", "lies near", "feeds" }, target.Keys);
            // Title feeds the feeds lookup. Country is picked as a second source column with no
            // target.
            html = browser.Post(new Dictionary<string, string> { { P + "dropDown_s0", source["Title"] }, { P + "dropDown_t0", target["feeds"] }, { P + "dropDown_s1", source["Country"] }, { P + "Button2", "x" } });
            foreach (string[] selected in new[] { new[] { "s0", "Title" }, new[] { "t0", "feeds" }, new[] { "s1", "Country" } })
                Assert.Matches("<option selected=\"selected\" value=\"[^\"]*\">" + selected[1] + "</option>", Regex.Match(html, "<select name=\"" + Regex.Escape(P + "dropDown_" + selected[0]) + "\".*?</select>", RegexOptions.Singleline).Value);

            string view = new Browser().Get(site.Url + "Lakes library/Forms/ontologyLakes.aspx");
            // Copied items are named after the source list plus a number. Rivers_2's title matches
            // the Rhein label, so feeds links to it. Rivers_1 has no match and stays empty.
            Assert.Contains("<tr><td>Rivers_2</td><td></td><td><a href=\"http://example.org/lakes#Rhein\">Rhein</a></td>", view);
            Assert.Contains("<tr><td>Rivers_1</td><td></td><td></td>", view);
        }

        [Fact]
        public void CsvImportMatchesColumnsAndLogsEachStep()
        {
            OntologyFeatureTests.MakeLibrary(site);
            Browser browser = new Browser();
            browser.Get(site.Url + "TaxonomyCreatorWP.aspx");
            browser.Post(new Dictionary<string, string> { { P + "OntologyRadioButtonList", "lakes.owl" }, { P + "Button3", "x" } });
            browser.Post(new Dictionary<string, string> { { P + "TextBox1", "Lakes: import" }, { P + "DataPropertyCheckBoxList$0", null }, { P + "Button2", "x" } });

            // The CSV page's fields sit one naming level higher, without ctl00.
            const string W = "zone$part$";
            Dictionary<string, string> lists = Options(browser.Get(site.Url + "CSVImportWP.aspx"), W + "ListSelection");
            // Semicolon-separated, with a header row. Untersee appears twice, and Obersee names a
            // feeds value that matches nothing.
            string html = browser.PostFile(new Dictionary<string, string> { { W + "ListSelection", lists["Lakes: import"] }, { W + "Upload", "Hochladen" } }, W + "CSVUpload", "lakes.csv",
                "Title;lies near;feeds\r\nUntersee;Konstanz;Rhein\r\nObersee;Konstanz;Nowhere\r\nZeller See;Konstanz;Bodensee\r\nUntersee;Konstanz;Bodensee\r\n");
            // Header names are matched to target columns: "lies near" is preselected in
            // dropDown_t2 and "feeds" in dropDown_t3.
            Assert.Matches("<select name=\"zone\\$part\\$dropDown_t2\"[^>]*>\\s*<option value=\"\"></option>\\s*<option value=\"[^\"]*\">Name</option>\\s*<option selected=\"selected\" value=\"[^\"]*\">lies near</option>", html);
            Assert.Matches("<select name=\"zone\\$part\\$dropDown_t3\".*?<option selected=\"selected\" value=\"[^\"]*\">feeds</option>", html.Replace("\n", ""));
            // dropDown_t1 is posted empty before the import runs.
            string log = browser.Post(new Dictionary<string, string> { { W + "dropDown_t1", "" }, { W + "Import", "Importieren" } });
            // The second Untersee row overwrites the first instead of adding an item.
            Assert.Contains("<span>&#220;berschreibe Untersee.</span>", log);
            // An unmatched lookup value is logged as an error for that row. The row itself is
            // still imported with feeds left empty.
            Assert.Contains("<span>FEHLER In Zeile &#39;Obersee&#39; keine &#220;bereinstimmung f&#252;r den Wert &#39;Nowhere&#39; in Spalte &#39;feeds&#39;.</span>", log);
            Assert.Contains("<span>Import abgeschlossen.</span>", log);

            string view = new Browser().Get(site.Url + "Lakes import/Forms/ontologyLakes.aspx");
            // Three items result from four rows, because the repeated Untersee was merged.
            Assert.Equal(new[] { "Untersee", "Obersee", "Zeller See" }, Names(view));
            // "Bodensee" is matched to the bodensee.txt item in Lakes library, which has ID 1.
            Assert.Contains("<tr><td>Untersee</td><td><a href=\"http://example.org/lakes#Konstanz\">Konstanz</a></td><td><a href=\"/Lakes library/DispForm.aspx?ID=1\">bodensee.txt</a></td>", view);
            Assert.Contains("<tr><td>Obersee</td><td><a href=\"http://example.org/lakes#Konstanz\">Konstanz</a></td><td></td>", view);
        }

        [Fact]
        public void FeatureProvisionsAndRemovesItsWebParts()
        {
            Browser browser = new Browser();
            string page = browser.Get(site.Url + "Features.aspx");
            // The feature id is read from the activate button's value.
            string id = Regex.Match(page, "name=\"activate\" value=\"([^\"]*)\"").Groups[1].Value;
            Assert.Contains("<td>ZALNEVIO Labs Project Repository ontology feature</td>", page);
            // Activation is posted as a form-encoded body through Send.
            page = browser.Send((HttpWebRequest)WebRequest.Create(site.Url + "Features.aspx"), "application/x-www-form-urlencoded", System.Text.Encoding.ASCII.GetBytes("activate=" + id));
            // Activation adds five web parts to the gallery after ListRandomWebPart, in this
            // order.
            Assert.Contains("<ul id=\"gallery\"><li>ListRandomWebPart.webpart</li><li>OntologyUploadWP.webpart</li><li>TaxonomyCreatorWP.webpart</li><li>OntologySearchWP.webpart</li><li>OntoImportWP.webpart</li><li>CSVImportWP.webpart</li></ul>", page);
            page = browser.Send((HttpWebRequest)WebRequest.Create(site.Url + "Features.aspx"), "application/x-www-form-urlencoded", System.Text.Encoding.ASCII.GetBytes("deactivate=" + id));
            // Deactivation removes those five again. ListRandomWebPart stays, and the activate
            // button is shown again.
            Assert.Contains("<ul id=\"gallery\"><li>ListRandomWebPart.webpart</li></ul>", page);
            Assert.Contains("name=\"activate\"", page);
        }
    }
}
