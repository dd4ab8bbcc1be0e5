/*
 * Drives the list's custom field types over HTTP against the shared site fixture. One helper opens
 * the Rivers new-item form linked from the list view, and another posts the title, website, showed
 * text and photo values. The facts then check the rendered display form, the edit form, the list
 * view and the image proxy's responses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace ProjectRepository.Tests
{
    /// <summary>
    /// Tests in the "Site" collection share one SiteFixture and xUnit runs them one after another,
    /// so items saved here stay on the site.
    /// </summary>
    [Collection("Site")]
    public class FieldTypesTests
    {
        private readonly SiteFixture site;
        public FieldTypesTests(SiteFixture site) { this.site = site; }

        internal static Browser NewRiverForm(SiteFixture site)
        {
            Browser browser = new Browser();
            browser.Get(site.Url + "Lists/Rivers/AllItems.aspx");
            // The capture leaves out the leading slash because site.Url is prefixed, and
            // HtmlDecode turns &amp; from the attribute back into &.
            browser.Get(site.Url + WebUtility.HtmlDecode(Regex.Match(browser.Html, "href=\"/([^\"]*Mode=New)\"").Groups[1].Value));
            return browser;
        }

        internal static string Save(Browser browser, string title, string address, string text, string photo = "")
        {
            // The keys are the posted control names of the Title, Website link, Website showed
            // text and Photo fields; "save" submits the form.
            return browser.Post(new Dictionary<string, string>
            {
                { "field_Title$ctl00$TextField", title }, { "field_Website$ctl00$tbLink", address },
                { "field_Website$ctl00$tbShowedText", text }, { "field_Photo$ctl00$TextField", photo }, { "save", "Save" }
            });
        }

        [Fact]
        public void IFrameFieldIsSavedAndShownInAnIFrame()
        {
            Browser browser = NewRiverForm(site);
            Assert.Contains("Введите адрес: ", browser.Html);
            string display = Save(browser, "Isar", "rivers/Isar", "<b>Isar</b> page");

            Assert.Contains("Mode=Display", browser.Location);
            // The address becomes the iframe's src at 320 by 200, while the showed text is
            // HTML-encoded instead of rendered as markup.
            Assert.Matches("<iframe id=\"[^\"]*iframe\" src=\"rivers/Isar\" width=\"320\" height=\"200\" frameborder=\"1\"></iframe>", display);
            Assert.Contains("&lt;b&gt;Isar&lt;/b&gt; page</span>", display);

            browser.Get(browser.Location.Replace("Mode=Display", "Mode=Edit"));
            Assert.Equal("rivers/Isar", Browser.Fields(browser.Html)["field_Website$ctl00$tbLink"]);
            // A javascript: address removes the iframe but keeps the stored showed text.
            display = browser.Post(new Dictionary<string, string> { { "field_Website$ctl00$tbLink", "javascript:alert(1)" }, { "save", "Save" } });
            Assert.DoesNotContain("<iframe", display);
            Assert.Contains("&lt;b&gt;Isar&lt;/b&gt; page</span>", display);
        }

        [Fact]
        public void RequiredIFrameAddressIsRefused()
        {
            Browser browser = NewRiverForm(site);
            string page = Save(browser, "Lech", "", "no address");
            Assert.Contains("Mode=New", browser.Location);
            Assert.Matches("id=\"error\"[^>]*>WebsiteНа поле обязательно заполнение:</span>", page);
            // A fresh Browser reads the list view to confirm the refused item was not stored.
            Assert.DoesNotContain(">Lech<", new Browser().Get(site.Url + "Lists/Rivers/AllItems.aspx"));
        }

        private static byte[] Fetch(string url, out string contentType)
        {
            using (WebClient client = new WebClient())
            {
                // The URL was taken from an HTML attribute, so entities are decoded before the
                // download.
                byte[] data = client.DownloadData(WebUtility.HtmlDecode(url));
                contentType = client.ResponseHeaders["Content-Type"];
                return data;
            }
        }

        [Fact]
        public void ImageProxyStreamsScalesOrDrawsTheError()
        {
            Browser browser = NewRiverForm(site);
            Save(browser, "Inn", "/rivers/Inn", "Inn", site.Url + "images/river.png");
            string display = browser.Html;
            string proxy = Regex.Match(display, "<img id=\"[^\"]*ImageDisplay\" src=\"([^\"]*)\"").Groups[1].Value;
            Assert.Contains("/_layouts/ZALNEVIO.Labs.ProjektRepository.ImageProxyField.ImageProxyService.ashx?list=", proxy);
            Assert.EndsWith("resize=False", proxy);

            string type;
            // With resize=False the proxy returns the source file byte for byte as PNG; with
            // resize=True it returns a JPEG scaled to 60 by 40.
            byte[] original = Fetch(proxy, out type);
            Assert.Equal("image/png", type);
            Assert.Equal(File.ReadAllBytes(Path.Combine(site.Root, "example/site/images/river.png")), original);
            byte[] scaled = Fetch(proxy.Replace("resize=False", "resize=True"), out type);
            Assert.Equal("image/jpg", type);
            using (var image = System.Drawing.Image.FromStream(new MemoryStream(scaled)))
                Assert.Equal("60x40", image.Width + "x" + image.Height);

            string list = new Browser().Get(site.Url + "Lists/Rivers/AllItems.aspx");
            // The list view cell holds width, height, the scaled proxy URL and the original one,
            // separated by semicolons.
            Assert.Matches("<td>60px;60px;" + Regex.Escape(site.Url) + "_layouts/[^;]*resize=True;[^;]*resize=False</td>", list);

            browser = NewRiverForm(site);
            // Default.aspx is not an image, yet the proxy still answers with a PNG, checked only
            // by its width not being 120.
            Save(browser, "Ammer", "/rivers/Ammer", "Ammer", site.Url + "Default.aspx");
            proxy = Regex.Match(browser.Html, "<img id=\"[^\"]*ImageDisplay\" src=\"([^\"]*)\"").Groups[1].Value;
            byte[] error = Fetch(proxy, out type);
            Assert.Equal("image/png", type);
            using (var image = System.Drawing.Image.FromStream(new MemoryStream(error)))
                Assert.NotEqual(120, image.Width);
        }
    }
}
