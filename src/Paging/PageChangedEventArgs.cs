using System;
using DrameTec.ImageZoom.Enums;

namespace DrameTec.ImageZoom {
    public delegate void PageDelegate(object sender, PageChangedEventArgs e);

    /// <summary>
    /// The page that the gallery moved to and what moved it.
    /// </summary>
    public class PageChangedEventArgs : EventArgs {
        public PageChangedEventArgs(int pageIndex, PagedEventInvoker invoker) {
            PageIndex = pageIndex;
            Invoker = invoker;
        }

        public int PageIndex { get; private set; }

        public PagedEventInvoker Invoker { get; private set; }
    }
}
