/*
 * Drives the SPTreeWebPart page of the shared site fixture through a Browser by posting form
 * fields and scraping the returned HTML. CreateSubSite gets the page, posts the button that shows
 * the sub-site panel, and then posts the filled-in form, in that order. Select finds a tree node's
 * __doPostBack target and argument and posts them as __EVENTTARGET and __EVENTARGUMENT. Text reads
 * a label's inner HTML by its client id. The tests check the messages, the group listings, user
 * assignment, validation errors and the home page navigation.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace ProjectRepository.Tests
{
    [Collection("Site")]
    public class SPTreeWebPartTests
    {
        /// <summary>
        /// UniqueID prefix of controls in the web part; the client ids that Text matches use '_'
        /// where this uses '$'.
        /// </summary>
        private const string P = "zone$part$ctl00$";
        private readonly SiteFixture site;
        public SPTreeWebPartTests(SiteFixture site) { this.site = site; }

        private static string Text(string html, string id)
        {
            // Non-greedy and Singleline, so a label holding line breaks or <br /> is captured up
            // to its first </span>; an id that is not found yields an empty string.
            return Regex.Match(html, "id=\"zone_part_ctl00_" + id + "\"[^>]*>(.*?)</span>", RegexOptions.Singleline).Groups[1].Value;
        }

        /// <summary>
        /// ownPermissions true selects rbSubSiteAuthNo, i.e. the "no" answer to inheriting, so the
        /// flag is inverted when mapped to the radio value.
        /// </summary>
        private Browser CreateSubSite(string name, string url, bool ownPermissions, bool linkBar, bool quickLaunch)
        {
            Browser browser = new Browser();
            browser.Get(site.Url + "SPTreeWebPart.aspx");
            browser.Post(new Dictionary<string, string> { { P + "btShowSubSitePanel", "x" } });
            browser.Post(new Dictionary<string, string>
            {
                { P + "tbSubSiteName", name }, { P + "tbSubSiteUrl", url },
                { P + "SubSiteAuth", ownPermissions ? "rbSubSiteAuthNo" : "rbSubSiteAuthYes" },
                { P + "SubSiteLinkBar", linkBar ? "rbSubSiteLinkBarYes" : "rbSubSiteLinkBarNo" },
                { P + "SubSiteQuickStartBar", quickLaunch ? "rbSubSiteQuickStartBarYes" : "rbSubSiteQuickStartBarNo" },
                { P + "btCreateSubSiteOK", "OK" }
            });
            return browser;
        }

        private static string Select(Browser browser, string node)
        {
            // Node text goes into the pattern unescaped, so callers may pass a regex such as
            // "R&(amp;)?D"; the page writes the postback quotes as &#39;, and the first matching
            // link is used.
            Match link = Regex.Match(browser.Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\\)[^>]*>" + node + "</a>");
            return browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", link.Groups[1].Value }, { "__EVENTARGUMENT", link.Groups[2].Value } });
        }

        [Fact]
        public void SubSiteWithOwnPermissionsGetsItsGroupsAndAUser()
        {
            Browser browser = CreateSubSite("Alpha", "alpha", true, true, true);
            Assert.Equal("Sub-site Alpha was created.", Text(browser.Html, "lblShowSubSiteMessage"));
            Assert.Contains(">Alpha</a>", browser.Html);

            string html = Select(browser, "Alpha");
            Assert.Equal("Groups of the Alpha SharePoint site", Text(html, "lblUserGroupsHeader"));
            Assert.Equal("This site has its own permissions.", Text(html, "lblInheritPermission"));
            string groups = Text(html, "lblGroups");
            Assert.Contains("Projektgruppe von Alpha [Contribute]", groups);
            // The page HTML-encodes the umlaut, so "Gästegruppe" appears as G&#228;stegruppe.
            Assert.Contains("G&#228;stegruppe von Alpha [Read]", groups);
            Assert.DoesNotContain("Team Site", groups);

            // The group is chosen in ddlGroups by its plain name, while the page shows that name
            // encoded.
            html = browser.Post(new Dictionary<string, string> { { P + "peopleEditor", @"EXAMPLE\clara" }, { P + "ddlGroups", "Gästegruppe von Alpha" }, { P + "btUserAuthorizationOk", "OK" } });
            Assert.Equal("The user was added to the group.", Text(html, "lblPnlUserGroupsMessage"));
            // After the add, the guest group lists the administrator and then the new user, whose
            // link goes to userdisp.aspx with a numeric ID.
            Assert.Matches(@"G&#228;stegruppe von Alpha \[Read\] <br /> - <a[^>]*>EXAMPLE\\administrator</a><br /> - <a href=""[^""]*/_layouts/userdisp.aspx\?Force=True&ID=\d+"" target=_blank>EXAMPLE\\clara</a>", Text(html, "lblGroups"));

            // A new Browser reads the home page, where linkBar and quickLaunch put Alpha first in
            // both navigation lists.
            string start = new Browser().Get(site.Url);
            Assert.Matches("<ul id=\"topNavigationBar\">\\s*<li><a href=\"/alpha\">Alpha</a>", start);
            Assert.Matches("<ul id=\"quickLaunch\">\\s*<li><a href=\"/alpha\">Alpha</a>", start);
        }

        [Fact]
        public void SubSiteWithoutOwnPermissionsInheritsTheParentsGroups()
        {
            Browser browser = CreateSubSite("Beta", "beta", false, false, false);
            string html = Select(browser, "Beta");
            Assert.Equal("This site inherits the permissions of its parent site.", Text(html, "lblInheritPermission"));
            Assert.Contains("Team Site Members [Contribute]", Text(html, "lblGroups"));
            // With linkBar and quickLaunch both false, Beta gets no link on the home page.
            Assert.DoesNotContain(">Beta</a>", new Browser().Get(site.Url));
        }

        [Fact]
        public void SubSitesWithTheSameTitleAreTold()
        {
            CreateSubSite("Delta", "delta", false, false, false);
            Browser browser = CreateSubSite("Delta", "delta2", true, false, false);
            // Two tree nodes are titled Delta; the second link is expected to be delta2, which the
            // hidden field hfSiteUrl confirms.
            MatchCollection links = Regex.Matches(browser.Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\\)[^>]*>Delta</a>");
            string html = browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", links[1].Groups[1].Value }, { "__EVENTARGUMENT", links[1].Groups[2].Value } });
            Assert.EndsWith("/delta2", Browser.Fields(html)[P + "hfSiteUrl"]);
            Assert.Equal("This site has its own permissions.", Text(html, "lblInheritPermission"));

            // names are written into the groups' HTML encoded
            Assert.Contains("Projektgruppe von R&amp;D [Contribute]", Text(Select(CreateSubSite("R&D", "rd", true, false, false), "R&(amp;)?D"), "lblGroups"));
        }

        [Fact]
        public void MissingInputIsRefused()
        {
            // One field is left empty per call, so each error label is checked on its own.
            Assert.Equal("Enter a name for the sub-site.", Text(CreateSubSite("", "gamma", false, true, false).Html, "lblSubSiteNameError"));
            Assert.Equal("Enter a URL for the sub-site.", Text(CreateSubSite("Gamma", "", false, true, false).Html, "lblSubSiteUrlError"));
            Browser browser = new Browser();
            browser.Get(site.Url + "SPTreeWebPart.aspx");
            // Posting the add-user OK with no name, without creating anything first.
            Assert.Equal("Enter a user name.", Text(browser.Post(new Dictionary<string, string> { { P + "btUserAuthorizationOk", "OK" } }), "lblPeopleEditorError"));
        }
    }
}
