/*
 * Opens the ShowItemSideBySide page through the link on the site home page, then changes the field
 * shown in each panel by posting its drop-down. It checks that a panel renders plain text, an
 * iframe or an image, and that the other panel stays as it was. Panel and Option scrape the HTML
 * with regular expressions.
 */
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace ProjectRepository.Tests
{
    [Collection("Site")]
    public class SideBySideViewTests
    {
        private readonly SiteFixture site;
        public SideBySideViewTests(SiteFixture site) { this.site = site; }

        private static string Panel(string html, string id)
        {
            // Captures the div content non-greedily up to the first </div> that is followed by
            // </td>.
            return Regex.Match(html, "<div id=\"" + id + "\">(.*?)</div>\\s*</td>", RegexOptions.Singleline).Groups[1].Value;
        }

        private static string Option(string html, string title)
        {
            // Maps a visible option title to its value; the title goes into the pattern unescaped.
            return Regex.Match(html, "<option[^>]*value=\"([^\"]*)\">" + title + "</option>").Groups[1].Value;
        }

        [Fact]
        public void ShowsTheChosenFieldOfTheItemOnEachSide()
        {
            Browser browser = new Browser();
            string start = browser.Get(site.Url);
            // The href is HTML-encoded in the page and relative to the site URL, so it is decoded
            // before being appended.
            string html = browser.Get(site.Url + WebUtility.HtmlDecode(Regex.Match(start, "href=\"(_layouts/[^\"]*ShowItemSideBySide.aspx[^\"]*)\"").Groups[1].Value));
            Assert.EndsWith("Donau", Panel(html, "LeftPanel").Trim());
            Assert.EndsWith("Donau", Panel(html, "RightPanel").Trim());

            // Setting __EVENTTARGET to the drop-down's name stands for its automatic postback;
            // only the left panel is expected to change.
            html = browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", "LeftItem" }, { "LeftItem", Option(html, "Website") } });
            // The Website field renders as a 320x200 iframe on the Rivers list's AllItems page.
            Assert.Matches("<iframe id=\"[^\"]*iframe\" src=\"" + Regex.Escape(site.Url) + "Lists/Rivers/AllItems\\.aspx\" width=\"320\" height=\"200\" frameborder=\"1\"></iframe>", Panel(html, "LeftPanel"));
            Assert.EndsWith("Donau", Panel(html, "RightPanel").Trim());

            html = browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", "RightItem" }, { "RightItem", Option(html, "Photo") } });
            Assert.Contains("<iframe", Panel(html, "LeftPanel"));
            // The Photo field renders as an img served through ImageProxyService.ashx with
            // resize=False, while the left iframe remains.
            Assert.Matches("<img id=\"[^\"]*ImageDisplay\" src=\"[^\"]*ImageProxyService.ashx\\?list=[^\"]*resize=False\" />", Panel(html, "RightPanel"));
        }
    }
}
