using System.Web.UI.Design;

namespace DrameTec.ImageZoom {
    /// <summary>
    /// The designer of ImageZoom.
    /// </summary>
    public class ImageZoomDesigner : ControlDesigner {
    }
}
