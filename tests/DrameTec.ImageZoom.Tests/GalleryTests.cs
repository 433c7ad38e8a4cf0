/*
 * Requests the test site's pages over HTTP and checks what the galleries render. It covers
 * thumbnails with their DrameTecIZ.add registration, folder-gallery paging by postback along with
 * its page-change record, bound descriptions and rebinding, stylesheet links from a style folder
 * or from the embedded resource, paging in an async postback, and the client entry lists. Rows
 * from Site.Thumbnails are read as id, src, width and height. The range labels depend on the site
 * holding 12 images.
 */
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace DrameTec.ImageZoom.Tests {
    [Collection("site")]
    public class GalleryTests {
        private readonly Site _site;

        public GalleryTests(Site site) {
            _site = site;
        }

        [Fact]
        public void SingleImageRendersItsThumbnailAndHandsOnItsBigImage() {
            string page = _site.Get("Default.aspx");
            // The src is the image path itself; ThumbnailUrl only returns ImageUrl unchanged for a
            // site path when RenderingMode isn't HttpHandler.
            Assert.Contains("<img id=\"SingleImage_ImageZoom\" src=\"/images/photo01.png\" width=\"160\" height=\"120\"", page);
            // The owner is the gallery's ClientID, and the entry's ClientID adds "_ImageZoom" to
            // it. multi:false marks a single image.
            Assert.Contains("DrameTecIZ.add(\"SingleImage_ImageZoom\",{owner:\"SingleImage\",multi:false,bigImageUrl:\"/images/photo01.png\"", page);

            // Only ThumbnailHeight is set here, and BigImageUrl is.
            page = _site.Get("Gallery.aspx");
            Assert.Contains("<img id=\"Styled_ImageZoom\" src=\"/images/photo02.png\" width=\"100\" height=\"90\"", page);
            Assert.Contains("DrameTecIZ.add(\"Styled_ImageZoom\",{owner:\"Styled\",multi:false,bigImageUrl:\"/images/photo03.png\"", page);
        }

        [Fact]
        public void FolderGalleryPagesByPostbackAndRaisesPageChanged() {
            string[] files = _site.ImageNames();
            // Twelve files give three pages at five per page: 5, 5 and 2.
            Assert.Equal(12, files.Length);

            string page = _site.Get("Gallery.aspx");
            // The Changes text reads as the page and what moved it, e.g. "3 Pager" after page
            // number 3 is clicked. It is empty on the first request and after a size change.
            AssertPage(page, files.Take(5), " 1 to 5 of 12", "", "100");
            page = _site.Click("Gallery.aspx", page, "Paged", "Next");
            AssertPage(page, files.Skip(5).Take(5), " 6 to 10 of 12", "2 Next", "100");
            page = _site.Click("Gallery.aspx", page, "Paged", "Last");
            AssertPage(page, files.Skip(10), " 11 to 12 of 12", "3 Last", "100");
            page = _site.Click("Gallery.aspx", page, "Paged", "Previous");
            AssertPage(page, files.Skip(5).Take(5), " 6 to 10 of 12", "2 Previous", "100");
            page = _site.Click("Gallery.aspx", page, "Paged", "First");
            AssertPage(page, files.Take(5), " 1 to 5 of 12", "1 First", "100");
            page = _site.Click("Gallery.aspx", page, "Paged", "3");
            AssertPage(page, files.Skip(10), " 11 to 12 of 12", "3 Pager", "100");
            // Changing the image size keeps page 3, while changing the page size to 10 goes back
            // to page 1 with files 1 to 10.
            page = _site.Click("Gallery.aspx", page, "Paged", "Paged_ImageSizeSelector", "150X150");
            AssertPage(page, files.Skip(10), " 11 to 12 of 12", "", "150");
            page = _site.Click("Gallery.aspx", page, "Paged", "Paged_PageSizeSelector", "10");
            AssertPage(page, files.Take(10), " 1 to 10 of 12", "", "150");
        }

        private static void AssertPage(string page, System.Collections.Generic.IEnumerable<string> files, string label, string changes, string size) {
            var thumbnails = Site.Thumbnails(page, "Paged");
            // The srcs are compared in order, so both the files and their order are checked.
            Assert.Equal(files.Select(f => "/images/" + f), thumbnails.Select(t => t[1]));
            Assert.All(thumbnails, t => Assert.Equal(new[] {size, size}, t.Skip(2)));
            Assert.Equal(label, Site.RangeLabel(page, "Paged"));
            // Groups[1].Value is empty both when the span is empty and when no span matches, so an
            // empty changes string passes in either case.
            Assert.Equal(changes, Regex.Match(page, "<span id=\"Changes\">([^<]*)</span>").Groups[1].Value);
        }

        [Fact]
        public void BoundGalleryHandsEachEntryItsDescription() {
            string page = _site.Get("Default.aspx");
            // BoundGallery shows four entries a page, so the first page holds photos 1 to 4.
            Assert.Equal(new[] {"1", "2", "3", "4"}, Descriptions(page));
            // The watermark field is there on the request that binds, too.
            Assert.Contains("<input type=\"hidden\" id=\"BoundGallery__izwmtxt\" name=\"BoundGallery$_izwmtxt\" value=\"Bound\" />", page);
            page = _site.Click("Default.aspx", page, "BoundGallery", "Next");
            Assert.Equal(new[] {"5", "6", "7", "8"}, Descriptions(page));
            Assert.Equal(" 5 to 8 of 12", Site.RangeLabel(page, "BoundGallery"));

            // Bound again on a postback, the gallery shows the new data.
            page = _site.Post("Rebind.aspx", _site.Get("Rebind.aspx"), "Rebind", "Rebind");
            // After the Rebind post, only photos 07 to 09 remain in the Bound gallery.
            Assert.Equal(new[] {"/images/photo07.png", "/images/photo08.png", "/images/photo09.png"}, Site.Thumbnails(page, "Bound").Select(t => t[1]));
        }

        private static string[] Descriptions(string page) {
            Assert.Equal(4, Site.Thumbnails(page, "BoundGallery").Count);
            return Site.Thumbnails(page, "BoundGallery").Select(t => {
                // The number is taken from the src with its leading zero trimmed (photo05 gives
                // "5", photo10 gives "10") and must match the description "Photo number 5".
                string photo = Regex.Match(t[1], "photo(\\d\\d)").Groups[1].Value.TrimStart('0');
                Assert.Contains("DrameTecIZ.add(\"" + t[0] + "\",{owner:\"BoundGallery\",multi:true,bigImageUrl:\"" + t[1] + "\",description:\"Photo number " + photo + "\"", page);
                return photo;
            }).ToArray();
        }

        [Fact]
        public void StyleFolderLinksItsStylesheetElseTheEmbeddedOneIsLinked() {
            string page = _site.Get("Gallery.aspx");
            // The class is the style folder's last segment plus "_oizg"; the gallery "Paged" gets
            // "simple_oizg" from the embedded stylesheet.
            Assert.Contains("<div id=\"Styled\" class=\"blue_oizg\"", page);
            Assert.Contains("<link href=\"/styles/blue/blue.css\" rel=\"stylesheet\" type=\"text/css\" />", page);

            Assert.Contains("<div id=\"Paged\" class=\"simple_oizg\"", page);
            string embedded = Regex.Match(page, "<link href=\"(/WebResource.axd[^\"]*)\" rel=\"stylesheet\"").Groups[1].Value;
            // The href comes HTML-encoded in the page, so it is decoded first, and its leading
            // slash is dropped because BaseUrl already ends with one.
            HttpResponseMessage css = _site.Http.GetAsync(_site.BaseUrl + HttpUtility.HtmlDecode(embedded).TrimStart('/')).Result;
            Assert.Equal("text/css", css.Content.Headers.ContentType.MediaType);
            Assert.Contains(".simple_oizg", css.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void AsyncPostbackLinksTheStyleFolderStylesheetAndPages() {
            string page = _site.Get("Async.aspx");
            // The Next button's unique id contains a generated ctl segment, so it is found in the
            // page rather than built.
            string next = Regex.Match(page, "Green\\$ctl\\d+\\$Next").Value;
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, _site.BaseUrl + "Async.aspx");
            // This header together with __ASYNCPOST makes the server answer with a
            // partial-rendering delta. The "Scripts" field names the update panel and the control
            // posting back.
            request.Headers.Add("X-MicrosoftAjax", "Delta=true");
            string reply = _site.Send(request, page, "__EVENTTARGET", next, "__ASYNCPOST", "true", "Scripts", "Panel|" + next);
            // In the delta reply, the stylesheet comes as script that sets a link element's
            // relative href, not as a link tag.
            Assert.Contains("linkElement.href = 'styles/green/green.css'", reply);
            Assert.Equal(_site.ImageNames().Skip(5).Take(5).Select(f => "/images/" + f), Site.Thumbnails(reply, "Green").Select(t => t[1]));
            Assert.Equal(" 6 to 10 of 12", Site.RangeLabel(reply, "Green"));
        }

        [Fact]
        public void EntryListsHoldTheRenderedIdsAndNoGalleryRepeatsAnother() {
            string page = _site.Get("Default.aspx");
            string[] galleries = {"SingleImage", "FolderGallery", "BoundGallery"};
            foreach (string gallery in galleries) {
                string[] rendered = gallery == "SingleImage"
                                        ? new[] {"SingleImage_ImageZoom"}
                                        : Site.Thumbnails(page, gallery).Select(t => t[0]).ToArray();
                // Each gallery's client entry list must equal its rendered thumbnail ids in order,
                // and each id must appear in exactly one img tag.
                Assert.Equal(rendered, Site.EntryList(page, gallery));
                Assert.All(rendered, id => Assert.Single(Regex.Matches(page, "<img id=\"" + id + "\"").Cast<Match>()));
            }
            // 1 single image, 5 folder entries and 4 bound entries give 10 distinct ids only when
            // no gallery repeats another's id.
            Assert.Equal(10, galleries.SelectMany(g => Site.EntryList(page, g)).Distinct().Count());
            // Inside a grid that pages by callback, the list is written into a hidden div.
            Assert.Matches("<div class=\"ob_iCallbackScript\" style=\"display:none\">var (\\S+)_ImageZoomEntries=\\['\\1_ImageZoom'\\];</div>", _site.Get("Grid.aspx"));
        }
    }
}
