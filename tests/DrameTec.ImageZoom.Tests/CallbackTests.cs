/*
 * Pages the gallery "Paged" on Callback.aspx by posting each form of callback argument and
 * checking the fields of the reply. Then it runs the page's own script in a browser. It shares one
 * Site with GalleryTests through the "site" collection, so the two classes don't run in parallel
 * against it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace DrameTec.ImageZoom.Tests {
    [Collection("site")]
    public class CallbackTests {
        private readonly Site _site;

        public CallbackTests(Site site) {
            _site = site;
        }

        /// <summary>
        /// With 12 images at 5 per page there are 3 pages. "NextPage,3" stays on page 3 and shows 2
        /// entries, and "PrevPage,1" stays on page 1, so a step past either end is clipped.
        /// "PageSize,10" gives 2 pages.
        /// </summary>
        [Theory]
        [InlineData("page,2,100X100,5", 2, 3, 5, " 6 to 10 of 12", 100)]
        [InlineData("NextPage,1,100X100,5,3", 2, 3, 5, " 6 to 10 of 12", 100)]
        [InlineData("NextPage,3,100X100,5,3", 3, 3, 2, " 11 to 12 of 12", 100)]
        [InlineData("LastPage,100X100,5,3", 3, 3, 2, " 11 to 12 of 12", 100)]
        [InlineData("FirstPage,100X100,5", 1, 3, 5, " 1 to 5 of 12", 100)]
        [InlineData("PrevPage,2,100X100,5", 1, 3, 5, " 1 to 5 of 12", 100)]
        [InlineData("PrevPage,1,100X100,5", 1, 3, 5, " 1 to 5 of 12", 100)]
        [InlineData("PageSize,10,100X100", 1, 2, 10, " 1 to 10 of 12", 100)]
        [InlineData("ImageSize,150X150,5", 1, 3, 5, " 1 to 5 of 12", 150)]
        public void EachCallbackFormReturnsItsPage(string argument, int page, int pages, int count, string label, int size) {
            string reply = _site.Post("Callback.aspx", _site.Get("Callback.aspx"), "__CALLBACKID", "Paged", "__CALLBACKPARAM", argument);
            // The reply is "<length>|<event validation>" and then the result.
            string[] fields = Regex.Split(reply.Substring(reply.IndexOf('|') + 1 + int.Parse(reply.Split('|')[0])), "\\|\\|");
            // The seven fields, in order, are the gallery id, the thumbnail markup, the pager
            // markup holding the range label, the DrameTecIZ.add scripts, the entry list, the page
            // index and the page count.
            Assert.Equal(7, fields.Length);
            Assert.Equal(new[] {"Paged", page.ToString(), pages.ToString()}, new[] {fields[0], fields[5], fields[6]});

            // Each id is the gallery id plus "_ImageZoomEntry" plus the one-based page and the
            // zero-based place on that page; page 3 gives Paged_ImageZoomEntry30 and
            // Paged_ImageZoomEntry31.
            string[] ids = Enumerable.Range(0, count).Select(j => "Paged_ImageZoomEntry" + page + j).ToArray();
            var thumbnails = Site.Images(fields[1]);
            Assert.Equal(ids, thumbnails.Select(t => t[0]));
            Assert.All(thumbnails, t => Assert.Equal(new[] {size.ToString(), size.ToString()}, t.Skip(2)));
            Assert.Contains("<span>" + label + "</span>", fields[2]);
            Assert.All(ids, id => Assert.Contains("DrameTecIZ.add(\"" + id + "\"", fields[3]));
            Assert.Equal(ids, Site.EntryList(fields[4], "Paged"));
        }

        [Fact]
        public void CallbackGalleryPagesInTheBrowserWithoutPostback() {
            // Each callback gallery on the page registers its page functions.
            string page = _site.Get("Callback.aspx");
            // Three page functions per gallery, each calling WebForm_DoCallback with that
            // gallery's id.
            foreach (string gallery in new[] {"Paged", "Second"})
                Assert.Equal(3, Regex.Matches(page, "var iz\\w+ = function\\(arg,context\\)\\{ window.WebForm_DoCallback\\('" + gallery + "'").Count);

            // Pages/Callback.aspx pages, zooms and fails a callback in the browser, with a ScriptManager on the page; see its script.
            string last = _site.ImageNames()[11];
            // Each paging line gives the number of entries, the first entry id and the thumbnail
            // size, then the range label and the page. Entry20 is page 2, place 0. "loads=1" holds
            // that every step ran within a single page load.
            Assert.Equal(new[] {
                "next=5 Paged_ImageZoomEntry20 100|6 to 10 of 12|2",
                "page 3=2 Paged_ImageZoomEntry30 100|11 to 12 of 12|3",
                "zoomed=" + last,
                "page size=10 Paged_ImageZoomEntry10 100|1 to 10 of 12|1",
                "error shown=true",
                "loads=1"
            }, _site.BrowserResult("Callback.aspx").Split('\n'));
        }
    }
}
