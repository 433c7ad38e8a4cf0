/*
 * Class names kept as compile-time constants. Any assembly that reads them copies the values in,
 * so that assembly must be rebuilt after a change here. A stylesheet must use these exact names,
 * spelling included, to reach the gallery's frame and entry parts.
 */
namespace Obout.Settings {
    /// <summary>
    /// The css class names of the gallery's parts.
    /// </summary>
    public static class IzCssSettings {
        public const string CssGalleryTopHolder = "GalleryTopHolder";
        public const string CssGalleryTopLeft = "GalleryTopLeft";
        public const string CssGalleryTop = "GalleryTop";
        public const string CssGalleryTopRight = "GalleryTopRight";
        public const string CssGalleryBottumHolder = "GalleryBottumHolder";
        public const string CssGalleryBottumLeft = "GalleryBottumLeft";
        public const string CssGalleryBottum = "GalleryBottum";
        public const string CssGalleryBottumRight = "GalleryBottumRight";
        public const string CssImageZoomEntryRow = "ImageZoomEntryRow";
        public const string CssImageZoomEntryCell = "ImageZoomEntryCell";
        public const string CssImageZoomEntryContainer = "ImageZoomEntryContainer";
    }
}
