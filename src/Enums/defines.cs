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
}
