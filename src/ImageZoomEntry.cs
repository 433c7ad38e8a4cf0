using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Web;
using System.Web.UI;
using DrameTec.ImageZoom.Enums;

namespace DrameTec.ImageZoom {
    /// <summary>
    /// One thumbnail of an ImageZoom. It renders the thumbnail image and hands the client script
    /// its big image, description, display settings and client event names.
    /// </summary>
    [ToolboxItem(false)]
    public class ImageZoomEntry : Control {
        private readonly ImageZoom _owner;

        public ImageZoomEntry(ImageZoom owner) {
            _owner = owner;
        }

        // Set by ImageZoom and shared by the whole process, so an entry reads its owner's
        // MultiMode and EnableCacheDirectory instead of these.
        internal static bool MultiMode { get; set; }

        internal static bool EnableDiskCaching { get; set; }

        public string ImageUrl { get; set; }
        public string BigImageUrl { get; set; }
        public string Description { get; set; }
        public string AlternateText { get; set; }
        internal object ImageStream { get; set; }
        public string StyleFolder { get; set; }

        public ImageZoomEffects Effect { get; set; }
        public ImageZoomPositions Position { get; set; }
        public int BackgroundOpacity { get; set; }
        public bool ShowLoading { get; set; }
        public int ZoomTime { get; set; }
        public int NumberOfFrames { get; set; }
        public int RelativeLeft { get; set; }
        public int RelativeTop { get; set; }
        public int zIndex { get; set; }
        public int ThumbnailHeight { get; set; }
        public int ThumbnailWidth { get; set; }

        public string OnBeforeZoomIn { get; set; }
        public string OnBeforeZoomOut { get; set; }
        public string OnZoomIn { get; set; }
        public string OnZoomOut { get; set; }
        public string OnImageClick { get; set; }
        public string OnBeforeImageClick { get; set; }
        public string OnBigImageClick { get; set; }
        public string OnBeforeBigImageClick { get; set; }
        public string OnBackgroundClick { get; set; }
        public string OnBeforeBackgroundClick { get; set; }
        public string OnCloseButtonClick { get; set; }
        public string OnBeforeCloseButtonClick { get; set; }

        /// <summary>
        /// Worked out anew on each read: Mono keeps the first ClientID it gives, and ImageZoom reads
        /// it before the entry is in the tree.
        /// </summary>
        public override string ClientID {
            get {
                Control container = NamingContainer;
                return container == null ? ID : container.ClientID + ClientIDSeparator + ID;
            }
        }

        /// <summary>
        /// The client statement that registers this entry with the client script.
        /// </summary>
        public string StartupScript() {
            StringBuilder script = new StringBuilder("DrameTecIZ.add(");
            script.Append(Js(ClientID)).Append(",{owner:").Append(Js(_owner.ClientID))
                  .Append(",multi:").Append(_owner.MultiMode ? "true" : "false")
                  .Append(",bigImageUrl:").Append(Js(BigImageUrl))
                  .Append(",description:").Append(Js(Description))
                  .Append(",styleFolder:").Append(Js(StyleFolder))
                  .Append(",effect:").Append(Js(Effect.ToString()))
                  .Append(",position:").Append(Js(Position.ToString()))
                  .Append(",bigImageSize:").Append(Js(_owner.BigImageSize.ToString()))
                  .Append(",bigImageWidth:").Append(_owner.BigImageWidth)
                  .Append(",bigImageHeight:").Append(_owner.BigImageHeight)
                  .Append(",backgroundOpacity:").Append(BackgroundOpacity)
                  .Append(",showLoading:").Append(ShowLoading ? "true" : "false")
                  .Append(",zoomTime:").Append(ZoomTime)
                  .Append(",numberOfFrames:").Append(NumberOfFrames)
                  .Append(",relativeLeft:").Append(RelativeLeft)
                  .Append(",relativeTop:").Append(RelativeTop)
                  .Append(",zIndex:").Append(zIndex)
                  .Append(",OnBeforeZoomIn:").Append(Js(OnBeforeZoomIn))
                  .Append(",OnBeforeZoomOut:").Append(Js(OnBeforeZoomOut))
                  .Append(",OnZoomIn:").Append(Js(OnZoomIn))
                  .Append(",OnZoomOut:").Append(Js(OnZoomOut))
                  .Append(",OnImageClick:").Append(Js(OnImageClick))
                  .Append(",OnBeforeImageClick:").Append(Js(OnBeforeImageClick))
                  .Append(",OnBigImageClick:").Append(Js(OnBigImageClick))
                  .Append(",OnBeforeBigImageClick:").Append(Js(OnBeforeBigImageClick))
                  .Append(",OnBackgroundClick:").Append(Js(OnBackgroundClick))
                  .Append(",OnBeforeBackgroundClick:").Append(Js(OnBeforeBackgroundClick))
                  .Append(",OnCloseButtonClick:").Append(Js(OnCloseButtonClick))
                  .Append(",OnBeforeCloseButtonClick:").Append(Js(OnBeforeCloseButtonClick))
                  .Append("});");
            return script.ToString();
        }

        private static string Js(string value) {
            return HttpUtility.JavaScriptStringEncode(value ?? "", true);
        }

        /// <summary>
        /// With RenderingMode HttpHandler, a site image goes through the handler at the thumbnail's size, with
        /// the watermark and the cache folder when they are on.
        /// </summary>
        private string ThumbnailUrl() {
            if (_owner.RenderingMode != RenderingModes.HttpHandler || ImageUrl.StartsWith("http://") || ImageUrl.StartsWith("https://"))
                return ImageUrl;
            StringBuilder url = new StringBuilder(_owner.HttpHandlerName);
            url.Append("?img=").Append(HttpUtility.UrlEncode(_owner.ResolveUrl(ImageUrl)))
               .Append("&w=").Append(ThumbnailWidth).Append("&h=").Append(ThumbnailHeight);
            if (_owner.ThumbnailWatermark)
                url.Append("&wm=").Append(HttpUtility.UrlEncode(Description))
                   .Append("&wmc=").Append(HttpUtility.UrlEncode(ColorTranslator.ToHtml(_owner.ThumbnailWatermarkColor)))
                   .Append("&wmf=").Append(HttpUtility.UrlEncode(_owner.ThumbnailWatermarkFontFamily))
                   .Append("&wms=").Append(_owner.ThumbnailWatermarkFontSize)
                   .Append("&wmst=").Append((int) _owner.ThumbnailWatermarkFontStyle);
            if (_owner.EnableCacheDirectory)
                url.Append("&cache=").Append(HttpUtility.UrlEncode(_owner.CacheDirectory));
            return url.ToString();
        }

        /// <summary>
        /// Everything is applied here, since in a callback the entry is rendered outside the page
        /// life cycle; its script then goes back with the callback result instead.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) {
            if (!_owner.IsCallback)
                _owner._izScriptManager.RegisterStartupScript("izEntry_" + ClientID, StartupScript(), true);

            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Src, ThumbnailUrl());
            writer.AddAttribute(HtmlTextWriterAttribute.Width, ThumbnailWidth.ToString());
            writer.AddAttribute(HtmlTextWriterAttribute.Height, ThumbnailHeight.ToString());
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, AlternateText ?? "");
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
        }
    }
}
