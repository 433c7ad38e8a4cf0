using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace DrameTec.ImageZoom {
    /// <summary>
    /// Serves the thumbnails of RenderingMode HttpHandler: the site image named by "img", drawn at "w" x "h",
    /// with the text "wm" drawn on it in the colour "wmc", font family "wmf", size "wms" and style "wmst",
    /// and, when "cache" is given, kept in that folder of the site (the image's own folder when it is empty),
    /// named by the image, the size and a hash of all that is drawn, and ending in ".thumb" so that no gallery lists it.
    /// A site registers it at ImageZoomHandler.ashx.
    /// </summary>
    public class ImageZoomHandler : IHttpHandler {
        // Mono's libgdiplus crashes the process when two threads draw text at once, so thumbnails are drawn one at a time.
        private static readonly object DrawingLock = new object();

        public bool IsReusable {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context) {
            HttpRequest query = context.Request;
            string source = context.Server.MapPath(query["img"]);
            if (!File.Exists(source)) {
                context.Response.StatusCode = 404;
                return;
            }
            int width = int.Parse(query["w"]), height = int.Parse(query["h"]);
            string watermark = query["wm"];
            bool jpeg = Path.GetExtension(source).ToLowerInvariant().StartsWith(".jp");
            context.Response.ContentType = jpeg ? "image/jpeg" : "image/png";

            string cached = null;
            if (query["cache"] != null) {
                string folder = query["cache"] == "" ? Path.GetDirectoryName(source) : context.Server.MapPath(query["cache"]);
                Directory.CreateDirectory(folder);
                string drawn = string.Join("|", query["img"], watermark, query["wmc"], query["wmf"], query["wms"], query["wmst"]);
                using (SHA1 hash = SHA1.Create())
                    cached = Path.Combine(folder, string.Format("{0}_{1}x{2}_{3}.thumb", Path.GetFileNameWithoutExtension(source), width, height,
                                                                BitConverter.ToString(hash.ComputeHash(Encoding.UTF8.GetBytes(drawn))).Replace("-", "")));
                if (File.Exists(cached)) {
                    context.Response.WriteFile(cached);
                    return;
                }
            }

            lock (DrawingLock)
            using (Image image = Image.FromFile(source))
            using (Bitmap thumbnail = new Bitmap(width, height))
            using (MemoryStream buffer = new MemoryStream()) {
                using (Graphics graphics = Graphics.FromImage(thumbnail)) {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(image, 0, 0, width, height);
                    if (!string.IsNullOrEmpty(watermark)) {
                        using (Font font = new Font(query["wmf"], float.Parse(query["wms"]), (FontStyle) int.Parse(query["wmst"])))
                        using (Brush brush = new SolidBrush(ColorTranslator.FromHtml(query["wmc"])))
                        using (StringFormat format = new StringFormat {Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Far})
                            graphics.DrawString(watermark, font, brush, new RectangleF(0, 0, width, height), format);
                    }
                }
                thumbnail.Save(buffer, jpeg ? ImageFormat.Jpeg : ImageFormat.Png);
                if (cached != null)
                    File.WriteAllBytes(cached, buffer.ToArray());
                buffer.WriteTo(context.Response.OutputStream);
            }
        }
    }
}
