using Xunit;

namespace DrameTec.ImageZoom.Tests {
    [Collection("site")]
    public class ZoomTests {
        private readonly Site _site;

        public ZoomTests(Site site) {
            _site = site;
        }

        [Fact]
        public void ClickingAThumbnailZoomsToItsBigImage() {
            // Pages/Zoom.aspx clicks through the zoom in the browser; see its script.
            string[] lines = _site.BrowserResult("Zoom.aspx").Split('\n');
            Assert.Equal(8, lines.Length);
            Assert.Matches("^single=photo02.png 300x200 centre -?[01],-?[01]$", lines[0]);
            Assert.Equal("view=simple_oizg oizView|Big photo|Marked|next false", lines[1]);
            Assert.Equal("closed=true", lines[2]);
            // The next entry's big image, at its own size (BigImageSize Actual).
            Assert.Matches("^next=photo\\d\\d.png 240x180 centre -?[01],-?[01]$", lines[3]);
            Assert.Equal(lines[4].Substring("second=".Length), lines[3].Substring("next=".Length, "photo01.png".Length));
            Assert.Equal("refused=Refused_ImageZoom", lines[5]);
            Assert.Equal("after refusal=false", lines[6]);
            Assert.Equal("relative=30,20 400x400 background 0.4 499 image 500", lines[7]);
        }

        [Fact]
        public void ClientEventsRunInOrderAndAFalseBeforeEventKeepsTheState() {
            // Pages/Events.aspx clicks the thumbnail, close button, background and big image; see its script.
            Assert.Equal(new[] {
                "beforeImageClick S|open false",
                "beforeImageClick S,imageClick S,beforeZoomIn S,zoomIn S|open true",
                "beforeClose S|open true",
                "beforeBackground S,background S,beforeZoomOut S|open true",
                "beforeBig S,big S,beforeZoomOut S,zoomOut S|open false"
            }, _site.BrowserResult("Events.aspx").Replace("Single_ImageZoom", "S").Split('\n'));
        }
    }
}
