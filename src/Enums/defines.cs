namespace DrameTec.ImageZoom.Enums
{
    /// <summary>
    /// Give the hint on what kind of rendering mode is used by control.
    /// </summary>
    public enum RenderingModes
    {
        /// <summary>
        /// Denotes the default rendering in which image request is made by browser.
        /// </summary>
        Default,
        /// <summary>
        /// Denotes the render in which image is served by httpHandler.
        /// </summary>
        HttpHandler
    }

    /// <summary>
    /// Denotes the bigImage display style.
    /// </summary>
    public enum BigImageSize
    {
        /// <summary>
        /// The big image is shown at the configured BigImageWidth and BigImageHeight.
        /// </summary>
        Default,
        /// <summary>
        /// The big image is shown at its own size.
        /// </summary>
        Actual
    }

    /// <summary>
    /// Where the big image is placed.
    /// </summary>
    public enum ImageZoomPositions {
        /// <summary>
        /// Centred in the visible window.
        /// </summary>
        SCREEN_CENTER,
        /// <summary>
        /// At the thumbnail's place, moved by RelativeLeft and RelativeTop.
        /// </summary>
        RELATIVE
    }

    /// <summary>
    /// How the big image appears.
    /// </summary>
    public enum ImageZoomEffects {
        /// <summary>
        /// The big image grows from the thumbnail's box to its target box.
        /// </summary>
        Zooming
    }

    /// <summary>
    /// How the gallery lays out its entries.
    /// </summary>
    public enum DisplayStyle {
        ListView,
        Table
    }

    /// <summary>
    /// What changed the page of the gallery.
    /// </summary>
    public enum PagedEventInvoker {
        Pager,
        Next,
        Previous,
        First,
        Last
    }
}
