// Stand-in for the outside drop-down list that ImageZoom's pager uses, which can't be had here: a DropDownList
// that links the stylesheet of its FolderStyle and calls a client expression when its selection changes.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Obout.Interface {
    public class OboutDropDownList : DropDownList {
        private readonly DropDownListClientSideEvents _clientSideEvents = new DropDownListClientSideEvents();

        /// <summary>
        /// Folder of the stylesheet; "/styles/blue" links "/styles/blue/blue.css".
        /// </summary>
        public string FolderStyle { get; set; }

        public DropDownListClientSideEvents ClientSideEvents {
            get { return _clientSideEvents; }
        }

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            if (!string.IsNullOrEmpty(FolderStyle)) {
                string[] parts = FolderStyle.Split('/');
                Page.ClientScript.RegisterClientScriptBlock(typeof (OboutDropDownList), FolderStyle,
                                                            string.Format("<link href=\"{0}/{1}.css\" rel=\"stylesheet\" type=\"text/css\" />",
                                                                          FolderStyle, parts[parts.Length - 1]), false);
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer) {
            // The expression gives the function that is called with the select and its selected index.
            if (!string.IsNullOrEmpty(ClientSideEvents.OnSelectedIndexChanged))
                Attributes["onchange"] = "(" + ClientSideEvents.OnSelectedIndexChanged + ")(this,this.selectedIndex)";
            base.AddAttributesToRender(writer);
        }
    }

    public class DropDownListClientSideEvents {
        /// <summary>
        /// A client expression giving a function(select, selectedIndex).
        /// </summary>
        public string OnSelectedIndexChanged { get; set; }
    }
}
