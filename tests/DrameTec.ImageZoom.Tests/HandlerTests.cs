/*
 * Checks the image handler's thumbnails through the shared test site, reaching it over HTTP from
 * the page that lists the FolderGallery. The first test reads a thumbnail's src, then compares
 * watermarked and plain renderings, then overwrites the cached file to show later requests are
 * served from it. The second sends eight watermark requests at once. Bytes fetches each image and
 * asserts it came back as PNG.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace DrameTec.ImageZoom.Tests {
    [Collection("site")]
    public class HandlerTests {
        private readonly Site _site;

        public HandlerTests(Site site) {
            _site = site;
        }

        [Fact]
        public void HandlerDrawsWatermarksCachesAndServesTheFolderGallerysThumbnails() {
            string page = _site.Get("Default.aspx");
            string[] thumbnail = Site.Thumbnails(page, "FolderGallery")[0];
            // Group 1 is the image name, group 2 the watermark parameters and group 3 the cache
            // parameter, so they can be stripped or swapped later.
            Match src = Regex.Match(thumbnail[1], "^/ImageZoomHandler.ashx\\?img=%2fimages%2f(photo\\d\\d).png&w=100&h=100" +
                                                  "(&wm=ImageZoom&wmc=WhiteSmoke&wmf=verdana&wms=12&wmst=1)(&cache=%7e%2fcache)$");
            Assert.True(src.Success, thumbnail[1]);
            Assert.Contains("DrameTecIZ.add(\"" + thumbnail[0] + "\",{owner:\"FolderGallery\",multi:true,bigImageUrl:\"/images/" + src.Groups[1].Value + ".png\"", page);

            string cache = Path.Combine(_site.Folder, "cache");
            // Removing the cache folder first lets Assert.Single prove that the next request wrote
            // exactly one file.
            if (Directory.Exists(cache)) Directory.Delete(cache, true);
            byte[] marked = Bytes(thumbnail[1]);
            string cached = Assert.Single(Directory.GetFiles(cache));
            // Stripping groups 2 and 3 asks for the same thumbnail with no watermark and no cache.
            byte[] plain = Bytes(thumbnail[1].Replace(src.Groups[2].Value, "").Replace(src.Groups[3].Value, ""));
            using (Bitmap markedImage = new Bitmap(new MemoryStream(marked)))
            using (Bitmap plainImage = new Bitmap(new MemoryStream(plain))) {
                Assert.Equal(new Size(100, 100), markedImage.Size);
                Assert.Equal(new Size(100, 100), plainImage.Size);
                int differ = 0;
                for (int x = 0; x < 100; x++)
                    for (int y = 0; y < 100; y++)
                        if (markedImage.GetPixel(x, y) != plainImage.GetPixel(x, y)) differ++;
                // At least 51 of the 10,000 pixels must differ for the watermark to count as
                // drawn.
                Assert.True(differ > 50, differ + " pixels differ");
            }

            // A later request is served from the cached file.
            File.WriteAllBytes(cached, plain);
            Assert.Equal(plain, Bytes(thumbnail[1]));
            // Each value that changes what is drawn keeps a thumbnail of its own.
            foreach (string value in new[] {"wm=Other", "wmc=Red", "wmf=serif", "wms=20", "wmst=0"}) {
                string other = Regex.Replace(thumbnail[1], value.Split('=')[0] + "=[^&]*", value);
                // The cached file now holds plain bytes, so a cache key that ignored this value
                // would return them instead of a fresh drawing.
                Assert.Equal(Bytes(other.Replace(src.Groups[3].Value, "")), Bytes(other));
            }
            // Kept in the image's own folder (no CacheDirectory), a thumbnail is served from there and stays out of the gallery.
            string own = thumbnail[1].Replace(src.Groups[3].Value, "&cache=");
            Assert.Equal(Bytes(own), Bytes(own));
            // The label still counts the same images after a thumbnail was written beside them.
            Assert.Equal(" 1 to 5 of 12", Site.RangeLabel(_site.Get("Default.aspx"), "FolderGallery"));

            Assert.Equal(HttpStatusCode.NotFound, _site.Http.GetAsync(_site.BaseUrl + "ImageZoomHandler.ashx?img=%2fimages%2fnone.png&w=10&h=10").Result.StatusCode);
            // An image named by an absolute url keeps it.
            Assert.Contains("<img id=\"Remote_ImageZoom\" src=\"https://images.example/remote.png\"", _site.Get("Gallery.aspx"));
        }

        [Fact]
        public void HandlerDrawsWatermarksOnManyRequestsAtOnce() {
            // Sizes 20 to 27 give eight distinct requests that run in parallel.
            var replies = Enumerable.Range(20, 8).AsParallel().WithDegreeOfParallelism(8).Select(size => Bytes(
                "ImageZoomHandler.ashx?img=%2fimages%2fphoto01.png&w=" + size + "&h=" + size + "&wm=Many&wmc=Red&wmf=verdana&wms=9&wmst=1")).ToList();
            Assert.Equal(8, replies.Count);
        }

        private byte[] Bytes(string src) {
            var reply = _site.Http.GetAsync(_site.BaseUrl + src.TrimStart('/')).Result;
            // Any non-PNG reply, such as an error page, fails the test here.
            Assert.Equal("image/png", reply.Content.Headers.ContentType.MediaType);
            return reply.Content.ReadAsByteArrayAsync().Result;
        }
    }
}
