using System.Web.UI;
using System.Web.UI.WebControls;
using Obout.Interface;

namespace DrameTec.ImageZoom {
    /// <summary>
    /// The naming container that the pager template is instantiated in.
    /// </summary>
    public class LayoutContainer : Control, INamingContainer {
    }

    /// <summary>
    /// The built-in pager template: the "pageCBCP" panel with the First, Previous, Next and Last
    /// buttons, the "Pager" panel of page numbers and the "PageData" panel of the range label, then
    /// the page size and image size selectors, each in a panel of its own.
    /// </summary>
    public class DefaultPagerLayout : ITemplate {
        private readonly ImageZoom _owner;

        public DefaultPagerLayout(ImageZoom owner) {
            _owner = owner;
        }

        public void InstantiateIn(Control container) {
            Panel pager = new Panel {ID = "pageCBCP"};
            pager.Controls.Add(new LinkButton {ID = "First"});
            pager.Controls.Add(new LinkButton {ID = "Previous"});
            pager.Controls.Add(new Panel {ID = "Pager"});
            pager.Controls.Add(new LinkButton {ID = "Next"});
            pager.Controls.Add(new LinkButton {ID = "Last"});
            pager.Controls.Add(new Panel {ID = "PageData"});
            container.Controls.Add(pager);

            container.Controls.Add(GetSelector(_owner.ID + "_PageSizeSelector", "Images per page: "));
            container.Controls.Add(GetSelector(_owner.ID + "_ImageSizeSelector", "Image size: "));
        }

        private static Panel GetSelector(string id, string label) {
            Panel holder = new Panel();
            holder.Controls.Add(new Label {Text = label});
            holder.Controls.Add(new OboutDropDownList {ID = id, AutoPostBack = true});
            return holder;
        }
    }
}
