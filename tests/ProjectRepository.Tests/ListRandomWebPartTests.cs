/*
 * Checks the random-list web part by requesting its page with settings in the query string and
 * scraping the table it renders. Titles takes the first cell of each body row. The tests check
 * that shown items are distinct, the header, link and picture columns, filtering by view, repeat
 * results while cached, and one error message for each invalid setting.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ProjectRepository.Tests
{
    [Collection("Site")]
    public class ListRandomWebPartTests
    {
        private readonly SiteFixture site;
        public ListRandomWebPartTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// A fresh Browser for every request, so nothing but the server's own cache carries over
        /// between calls.
        /// </summary>
        private string Page(string query)
        {
            return new Browser().Get(site.Url + "ListRandomWebPart.aspx?" + query);
        }

        private static string[] Titles(string html)
        {
            // Header cells are th, so only item rows, which begin with a td, are captured.
            return Regex.Matches(html, "<tr>\\s*<td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void ShowsDistinctRandomItemsWithLinksAndPictures()
        {
            string html = Page("ListName=Rivers&NumberOfShownItems=3&iFrameColumnName=Website&PictureColumnName=Picture");
            string[] titles = Titles(html);
            // Three shown items must be three different titles.
            Assert.Equal(3, titles.Distinct().Count());
            Assert.Contains("<th scope=\"col\">Title</th><th scope=\"col\">Length</th><th scope=\"col\">Country</th><th scope=\"col\">Website</th><th scope=\"col\">Picture</th>", html);
            // The iFrameColumnName column renders a link to the list's AllItems page, with the
            // row's title followed by " page".
            Assert.Contains("<a href='" + site.Url + "Lists/Rivers/AllItems.aspx'>" + titles[0] + " page</a>", html);
            Assert.Contains("<img src=' " + site.Url + "images/river.png' width='62px' height='62px' />", html);

            // Asking for 10 items from a five-item list returns all five. Sorting removes the
            // random order.
            Assert.Equal(new[] { "Donau", "Elbe", "Main", "Mosel", "Rhein" }, Titles(Page("ListName=Rivers&NumberOfShownItems=10")).OrderBy(t => t));
            // The view name is given in a different case here than in the cache test, and both
            // return the same three rivers.
            Assert.Equal(new[] { "Donau", "Elbe", "Rhein" }, Titles(Page("ListName=Rivers&ViewName=long RIVERS&NumberOfShownItems=10")).OrderBy(t => t));

            // a value with one separator links its second part
            FieldTypesTests.Save(FieldTypesTests.NewRiverForm(site), "Lech;#Tirol", "rivers/Lech", "Lech");
            // Saving "Lech;#Tirol" makes the Title cell a link whose target and text are both
            // "Tirol".
            Assert.Contains("<td><a href='Tirol'>Tirol</a></td>", Page("ListName=Rivers&NumberOfShownItems=10&iFrameColumnName=Title"));
        }

        [Fact]
        public void CachedItemsComeBackUntilTheCacheRunsOut()
        {
            // With a five-minute cache, the same two titles come back in the same order on three
            // further requests.
            string[] first = Titles(Page("ListName=Rivers&NumberOfShownItems=2&NumberOfCacheMinutes=5"));
            for (int i = 0; i < 3; i++)
                Assert.Equal(first, Titles(Page("ListName=Rivers&NumberOfShownItems=2&NumberOfCacheMinutes=5")));
            // A request for a different view under the same cache settings still gets that view's
            // three rivers, not the cached pair.
            Assert.Equal(new[] { "Donau", "Elbe", "Rhein" }, Titles(Page("ListName=Rivers&ViewName=Long rivers&NumberOfShownItems=10&NumberOfCacheMinutes=5")).OrderBy(t => t));
        }

        /// <summary>
        /// Cases, in order: no ListName, an unknown list, an unknown view, zero items, and negative
        /// cache minutes.
        /// </summary>
        [Theory]
        [InlineData("NumberOfShownItems=3", "The list does not exist.")]
        [InlineData("ListName=Lakes&NumberOfShownItems=3", "The list does not exist.")]
        [InlineData("ListName=Rivers&ViewName=Short&NumberOfShownItems=3", "The view does not exist.")]
        [InlineData("ListName=Rivers&NumberOfShownItems=0", "The number of shown items must be greater than 0.")]
        [InlineData("ListName=Rivers&NumberOfShownItems=2&NumberOfCacheMinutes=-1", "The number of cache minutes must be 0 or greater.")]
        public void ErrorsAreShownInTheErrorLabel(string query, string error)
        {
            string html = Page(query);
            Assert.Matches("id=\"[^\"]*lblError\"[^>]*>" + Regex.Escape(error), html);
            // On error, no item rows are rendered.
            Assert.Empty(Titles(html));
        }
    }
}
