/*
 * An ASP.NET data-bound web control that shows either one zoomable image or a paged gallery of
 * zoomable thumbnails, each an ImageZoomEntry child. It enters gallery mode when ImageUrl maps to
 * a folder on disk or when data is bound through DataUrlField. The image list lives in
 * InternalDataSource, which is backed by view state. An adapter builder cuts one page of that
 * list, and GetGalleryControl turns each url into an entry. Paging runs through postback click
 * handlers, or in callback mode through RaiseCallbackEvent followed by GetCallbackResult, which
 * returns a "||"-joined payload. OnInit must run before OnPreRender and Render, because it creates
 * the script manager helper that both of them use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;

using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;

using System.Web.UI.WebControls;

using Obout.Interface;

using DrameTec.ImageZoom.Enums;

namespace DrameTec.ImageZoom {
    using Obout.Settings;

    /// <summary>
    /// The control is a naming container, so child ids are prefixed with its ClientID; the entry
    /// ids built as ClientID + "_" + id depend on that. ICallbackEventHandler carries callback-mode
    /// paging. IPostBackDataHandler is implemented but reports no change.
    /// </summary>
    [ToolboxBitmap(typeof (ImageZoom), "imagezoom.bmp"),
     ToolboxData("<{0}:ImageZoom runat=\"server\"> </{0}:ImageZoom>"),
     Designer(typeof (ImageZoomDesigner))]
    public sealed class ImageZoom : DataBoundControl, INamingContainer, ICallbackEventHandler, IPostBackDataHandler {
        #region variables

        /// <summary>
        /// A static field, so a single value is shared by every instance in the application.
        /// RegisterScript reads it, and only the value "1" makes it emit the call that destructs an
        /// earlier entry list.
        /// </summary>
        static internal string GridPageIndex = "0";
        /// <summary>
        /// Only holds the last result of the MultiMode getter; the view state entry "_MultiMode" is
        /// what actually decides the mode once it is set.
        /// </summary>
        private bool _multiMode;
        private string _bigImageUrl = "";

        #endregion

        #region Constructor

        /// <summary>
        /// Sets the defaults the control starts with. Several of them repeat the fallback values of
        /// view-state getters, such as thumbnail size 100, so a property reads the same whether or
        /// not it has been assigned.
        /// </summary>
        public ImageZoom() {
            _pageNum = new Label();

            // This replaces the field initializer's value of 10, so a new control shows five page
            // buttons per group in the footer.
            NumberOfPagesShown = 5;

            DataDescriptionList = new List<string>();
            DataDescriptionField = string.Empty;
            DataUrlField = string.Empty;

            #region js events initialize

            // The client event hooks start as empty strings rather than null, so
            // SetImageZoomProperties hands each entry a defined value even when the page sets none
            // of them.
            OnBeforeCloseButtonClick = "";
            OnCloseButtonClick = "";
            OnBeforeBackgroundClick = "";
            OnBackgroundClick = "";
            OnBeforeBigImageClick = "";
            OnBigImageClick = "";
            OnBeforeImageClick = "";
            OnImageClick = "";
            OnZoomOut = "";
            OnZoomIn = "";
            OnBeforeZoomOut = "";
            OnBeforeZoomIn = "";

            #endregion

            Position = ImageZoomPositions.SCREEN_CENTER;
            NumberOfFrames = 15;
            ZoomTime = 200;
            BackgroundOpacity = 25;
            zIndex = 1000;
            Effect = ImageZoomEffects.Zooming;
            ShowLoading = true;
            Description = "";
            ThumbnailWidth = 100;
            ThumbnailHeight = 100;
            RelativeTop = 0;
            RelativeLeft = 0;

            // The adapter registry is keyed by the data source type. CreateBuilder looks it up with
            // the runtime type of InternalDataSource.
            AdapterCollection c = new AdapterCollection();
            // The key is the exact runtime type, so a data source of any other type would find no
            // builder in CreateBuilder.
            c.Add(typeof (List<string>), new ListAdapterBuilder());
            Adapters = c;
        }

        #endregion

        #region Properties hidden from the designer

        [Browsable(false)]
        public override bool Enabled {
            get { return base.Enabled; }
            set { base.Enabled = value; }
        }

        [Browsable(false)]
        public override bool EnableTheming {
            get { return base.EnableTheming; }
            set { base.EnableTheming = value; }
        }

        [Browsable(false)]
        public override bool EnableViewState {
            get { return base.EnableViewState; }
            set { base.EnableViewState = value; }
        }

        [Browsable(false)]
        public override string SkinID {
            get { return base.SkinID; }
            set { base.SkinID = value; }
        }

        [Browsable(false)]
        public override string ToolTip {
            get { return base.ToolTip; }
            set { base.ToolTip = value; }
        }

        [Browsable(false)]
        public override bool Visible {
            get { return base.Visible; }
            set { base.Visible = value; }
        }

        #endregion

        /// <summary>
        /// The control's outer element renders as a div; AddAttributesToRender writes its inline
        /// style onto that div.
        /// </summary>
        protected override HtmlTextWriterTag TagKey {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// Copies the control-wide settings onto one entry: style folder, effect, position, timing,
        /// offsets, z-index, thumbnail size and every client event hook. Both the single-image path
        /// and GetZoomEntry call it, so the entries of both modes share these settings. Urls and
        /// descriptions are set separately by the callers.
        /// </summary>
        private void SetImageZoomProperties(ImageZoomEntry zoom) {
            zoom.StyleFolder = StyleFolder;

            zoom.Effect = Effect;
            zoom.Position = Position;
            zoom.BackgroundOpacity = BackgroundOpacity;
            zoom.ShowLoading = ShowLoading;
            zoom.ZoomTime = ZoomTime;
            zoom.NumberOfFrames = NumberOfFrames;

            zoom.RelativeLeft = RelativeLeft;
            zoom.RelativeTop = RelativeTop;
            zoom.zIndex = zIndex;

            #region JavaScripts

            zoom.ThumbnailHeight = ThumbnailHeight;
            zoom.ThumbnailWidth = ThumbnailWidth;
            zoom.OnBeforeZoomIn = OnBeforeZoomIn;
            zoom.OnBeforeZoomOut = OnBeforeZoomOut;
            zoom.OnZoomIn = OnZoomIn;
            zoom.OnZoomOut = OnZoomOut;

            zoom.OnImageClick = OnImageClick;
            zoom.OnBeforeImageClick = OnBeforeImageClick;

            zoom.OnBigImageClick = OnBigImageClick;
            zoom.OnBeforeBigImageClick = OnBeforeBigImageClick;

            zoom.OnBackgroundClick = OnBackgroundClick;
            zoom.OnBeforeBackgroundClick = OnBeforeBackgroundClick;

            zoom.OnCloseButtonClick = OnCloseButtonClick;
            zoom.OnBeforeCloseButtonClick = OnBeforeCloseButtonClick;

            #endregion
        }

        /// <summary>
        /// Returns the client id of the entry at a zero-based position among the entries built by
        /// the last rendering, or null past the end. For example, index 2 on a page holding two
        /// entries returns null. A negative index is not checked and reaches the List indexer.
        /// </summary>
        public string GetImageZoomEntryByIndex(int index) {
            if (index < _entryClientIds.Count)
                return _entryClientIds[index];
            return null;
        }

        /// <summary>
        /// Lists the file names, not the paths, of images in the folder mapped from ImageUrl. The
        /// names come grouped by extension pattern, each once. A missing folder gives an empty list.
        /// </summary>
        public List<string> GetFiles() {
            List<string> lst = new List<string>();
            string folderPath = Context.Server.MapPath(ImageUrl);
            if (Directory.Exists(folderPath)) {
                // Each pattern is queried separately, so the result is grouped: all jpg names
                // first, then png and so on.
                string[] ext = "*.jpg;*.png;*.gif;*.tif;*.bmp;*tiff".Split(';');
                FileInfo[] infos;
                foreach (string e in ext) {
                    infos = new DirectoryInfo(folderPath).GetFiles(e);
                    foreach (FileInfo info in infos) {
                        // A name can match more than one pattern, so names already present are
                        // skipped; the list keeps the first occurrence only.
                        if (!lst.Contains(info.Name))
                            lst.Add(info.Name);
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// CreateChildControls handle the control create
        /// </summary>
        protected override void CreateChildControls() {
            // With no image url, no stream and no data field there is nothing to show, so no
            // children are built and the watermark field is not added either.
            if (string.IsNullOrEmpty(ImageUrl) && ImageStream == null && string.IsNullOrEmpty(DataUrlField))
                return;

            Controls.Clear();

            // The watermark text travels to the client in a hidden field with the fixed id
            // "_izwmtxt". PerformDataBinding re-adds the same field after it clears the children,
            // so the field exists on both paths.
            Controls.Add(new HiddenField {Value = WatermarkText, ID = "_izwmtxt"});

            // A non-empty list means the folder was read or data was bound earlier, so the gallery
            // can be built immediately and later calls of EnsureChildControls will not rebuild it.
            if (InternalDataSource.Count > 0) {
                CreateControlHierarchy(false);

                ChildControlsCreated = true;
            } else {
                // Data-bound mode with no rows yet: the children are left unbuilt and a data
                // binding is requested, so PerformDataBinding builds the hierarchy once the rows
                // arrive.
                if (ImageUrl.Length == 0 && ImageStream == null) {
                    if (!string.IsNullOrEmpty(DataUrlField)) {
                        ChildControlsCreated = false;
                        RequiresDataBinding = true;

                        return;
                    }
                }
                CreateControlHierarchy(false);

            }
        }

        #region html element

        private void CreateHeaderRow() {
            // Builds the three-part header strip (left, middle and right divs, each styled by a
            // class from IzCssSettings). It is only called when ShowHeader is true.
            using (HtmlGenericControl headRow = new HtmlGenericControl("div")) {
                headRow.Attributes.Add("class", IzCssSettings.CssGalleryTopHolder);

                HtmlGenericControl galleryTop, galleryTopRight;

                using (HtmlGenericControl galleryTopLeft = new HtmlGenericControl("div")) {
                    galleryTopLeft.Attributes.Add("class", IzCssSettings.CssGalleryTopLeft);
                    galleryTop = new HtmlGenericControl("div");
                    galleryTop.Attributes.Add("class", IzCssSettings.CssGalleryTop);

                    galleryTopRight = new HtmlGenericControl("div");
                    galleryTopRight.Attributes.Add("class", IzCssSettings.CssGalleryTopRight);

                    headRow.Controls.Add(galleryTopLeft);
                }

                headRow.Controls.Add(galleryTop);
                headRow.Controls.Add(galleryTopRight);

                Controls.Add(headRow);
            }
        }

        /// <summary>
        /// Builds the footer strip in the same left, middle and right form. The middle cell
        /// receives the pager template through AddGalleryPagerControls.
        /// </summary>
        private void CreateFooter() {
            using (HtmlGenericControl footerHolder = new HtmlGenericControl("div")) {
                footerHolder.Attributes.Add("class", IzCssSettings.CssGalleryBottumHolder);

                HtmlGenericControl footerLeft = new HtmlGenericControl("div");
                footerLeft.Attributes.Add("class", IzCssSettings.CssGalleryBottumLeft);

                HtmlGenericControl galleryBottom = new HtmlGenericControl("div");
                galleryBottom.Attributes.Add("class", IzCssSettings.CssGalleryBottum);

                AddGalleryPagerControls(galleryBottom);

                HtmlGenericControl galleryBottomRight = new HtmlGenericControl("div");
                galleryBottomRight.Attributes.Add("class", IzCssSettings.CssGalleryBottumRight);

                footerHolder.Controls.Add(footerLeft);
                footerHolder.Controls.Add(galleryBottom);
                footerHolder.Controls.Add(galleryBottomRight);

                Controls.Add(footerHolder);
            }
        }

        #region DataSensitive Control

        /// <summary>
        /// Builds the ul of entries for the current page and records each entry's client id in
        /// _entryClientIds. Rendering, RegisterScript and the callback payload all read those ids
        /// afterward.
        /// </summary>
        private Control GetGalleryControl() {
            int i = 0;

            // BindParent must run first: it fills _pagedDataSource with the slice for
            // CurrentPageIndex and PageSize, which the loop below reads.
            BindParent();

            string imageUrl;

            List<string> pageUrls = _pagedDataSource;
            // The id list is rebuilt from scratch on each call, so it lists only the entries of
            // the page being built now.
            _entryClientIds.Clear();
            
            HtmlGenericControl rowControl = new HtmlGenericControl("ul");
            rowControl.Attributes.Add("class", IzCssSettings.CssImageZoomEntryRow);

            string imageDescription;
            ImageZoomEntry zoom;
            // There are PageSize slots, but an li is only added while urls remain, so the last
            // page can hold fewer items. For example, 13 items at page size 5 give a third page
            // with 3 entries.
            for (int j = 0; j < PageSize; j++) {
                HtmlGenericControl cellControl = new HtmlGenericControl("li");

                HttpBrowserCapabilities cap = Page.Request.Browser;

                // For browser types IE6 and IE7 the list item gets an inline display style.
                if (cap.Type == "IE7" || cap.Type == "IE6") {
                    cellControl.Style.Add("Display", "inline");
                }

                if (i < pageUrls.Count) {
                    cellControl.Attributes.Add("class", IzCssSettings.CssImageZoomEntryCell);
                    // An app-relative url is resolved in place, which changes the paged list
                    // itself, so later reads of the same list see the resolved form.
                    if (pageUrls[i].StartsWith("~")) {
                        pageUrls[i] = ResolveUrl(pageUrls[i]);
                    }
                    // In folder mode the list holds bare file names, so the folder url is
                    // prefixed. For example, ImageUrl "/app/pics" and name "a.jpg" give
                    // "/app/pics/a.jpg". Bound data already holds full urls and is used as it
                    // stands.
                    imageUrl = ImageUrl != string.Empty
                                   ? string.Format("{0}/{1}", ImageUrl, pageUrls[i])
                                   : pageUrls[i];
                    // Descriptions are indexed across the whole list, not within the page. On page
                    // 2 with page size 5 the first entry reads index 5 (StartRow 6 - 1 + 0). With
                    // no description at that index, the control-wide Description is used instead.
                    imageDescription = DataDescriptionList.Count > 0 &&
                                       DataDescriptionList.Count > StartRow - 1 + i
                                           ? DataDescriptionList[StartRow - 1 + i]
                                           : Description;


                    // During a callback the id is prefixed with ClientID and "_" by hand, because
                    // the entry is rendered on its own and gets no naming-container prefix. For
                    // ClientID "g1", page 2 and slot 3 the id is "g1_ImageZoomEntry23". Without a
                    // callback it is "ImageZoomEntry23".
                    if (IsCallback) {
                        zoom = GetZoomEntry(string.Format("{0}ImageZoomEntry{1}{2}", ClientID + "_", CurrentPageIndex, j),
                                            imageUrl,
                                            imageDescription);
                        
                    } else {
                        zoom = GetZoomEntry(string.Format("ImageZoomEntry{0}{1}", CurrentPageIndex, j),
                                                     imageUrl,
                                                     imageDescription);
                    }

                    cellControl.Controls.Add(zoom);

                    // In callback mode each entry's startup script is collected here.
                    // GetCallbackResult sends the scripts to the client as the fourth field of its
                    // payload.
                    if (CallbackMode) {
                        if (EntryScripts == null)
                            EntryScripts = new StringBuilder();
                        EntryScripts.Append(zoom.StartupScript());
                    }
                    rowControl.Controls.Add(cellControl);


                    // Both branches record the same final client id: in a callback the prefix is
                    // already part of the entry id, while otherwise it is added here.
                    if (IsCallback) {
                        _entryClientIds.Add(zoom.ClientID);
                    } else {
                        _entryClientIds.Add(ClientID + "_" + zoom.ClientID);
                    }

                    i++;
                }
            }

            return rowControl;
        }

        #endregion

        /// <summary>
        /// Builds all children for the current mode. Gallery mode instantiates the pager template,
        /// fills the selectors, then adds header, gallery, footer and hidden state fields. Single
        /// mode adds one entry. In design mode only the template part runs.
        /// </summary>
        private void CreateControlHierarchy(bool useDataSource) {
            if (MultiMode) {
                // The template has to exist before GeneratePagers and the selector fillers,
                // because they use the panels, buttons and drop-downs found inside it.
                InstantiateTemplate();

                if (InternalDataSource.Count > 0 && AllowPaging) {
                    GeneratePagers();
                }
                if (AllowImageSizeSelection) {
                    FillImageSizeSelector();
                } else {
                    // When image size selection is off, the selector's parent is hidden rather
                    // than removed, so the template's layout stays intact.
                    if (_imageSizeSelector != null) {
                        _imageSizeSelector.Parent.Visible = false;
                    }
                }
                if (AllowPageSizeSelection && AllowPaging) {
                    FillPageSizeSelector();
                }

                //used for next/prev zoomed images.
                HtmlGenericControl background = new HtmlGenericControl("DIV");
                // Adds hidden placeholder markup with fixed ids, used for next and previous while
                // an image is zoomed. It is added before the design-mode check, so it also exists
                // in the designer.
                background.InnerHtml =
                    "<div id='oizbgnextPrev' class='oizZoomModeBg' style='display:none'></div><div id='izScriptis' style='display:none'></div>";
                background.Style.Add("display", "none");
                Controls.Add(background);
            }

            // In the designer only the template part above is built; no entries are created.
            if (DesignMode) return;

            if (MultiMode) {
                if (ShowHeader) {
                    CreateHeaderRow();
                }

                HtmlGenericControl gallery = new HtmlGenericControl("div");
                gallery.ID = "_izGC";
                gallery.Attributes.Add("class", IzCssSettings.CssImageZoomEntryContainer);
                gallery.Controls.Add(GetGalleryControl());
             

                Controls.Add(gallery);

                if (ShowFooter) {
                    CreateFooter();
                }
                // Page index, thumbnail size as "WxH", page size and total pages are written into
                // hidden inputs. For example, thumbnails of 100 by 80 give "100X80", the same form
                // RaiseCallbackEvent later splits on 'X'.
                Controls.Add(new HtmlInputHidden {Value = CurrentPageIndex.ToString(), ID = "_pgIndex"});
                Controls.Add(new HtmlInputHidden
                                 {
                                     Value = String.Concat(ThumbnailWidth, "X", ThumbnailHeight),
                                     ID = "_imgSz"
                                 });
                Controls.Add(new HtmlInputHidden {Value = PageSize.ToString(), ID = "_pgSz"});
                Controls.Add(new HtmlInputHidden {Value = TotalPagesToShow.ToString(), ID = "_totPg"});
            } else {
                HtmlGenericControl rowControl = new HtmlGenericControl("ul");
                rowControl.Attributes.Add("class", "ImageZoomEntryRow");
                HtmlGenericControl cellControl = new HtmlGenericControl("li");
                cellControl.Attributes.Add("class", "ImageZoomEntryCell");

                // The single entry gets the id "ImageZoom" and takes the control-wide settings,
                // then its own urls and stream.
                using (ImageZoomEntry zoomEntry = new ImageZoomEntry(this)) {
                    zoomEntry.ID = "ImageZoom";
                    SetImageZoomProperties(zoomEntry);

                    zoomEntry.Description = Description;
                    zoomEntry.AlternateText = "";

                    // Without a separate big image url, the thumbnail's url is also used as the
                    // zoomed image.
                    zoomEntry.BigImageUrl = !string.IsNullOrEmpty(BigImageUrl) ? BigImageUrl : ImageUrl;
                    zoomEntry.ImageUrl = ImageUrl;
                    zoomEntry.ImageStream = ImageStream;

                    cellControl.Controls.Add(zoomEntry);
                    rowControl.Controls.Add(cellControl);

                    // Joined with "_" as in GetGalleryControl, so the id is the one the entry renders.
                    _entryClientIds.Add(ClientID + "_" + zoomEntry.ClientID);
                }

                Controls.Add(rowControl);
            }
        }

        /// <summary>
        /// Puts the pager template container into a one-item list inside the given element. If the
        /// template has not been instantiated yet, it is instantiated here first.
        /// </summary>
        private void AddGalleryPagerControls(Control element) {
            if (_container == null) InstantiateTemplate();

            HtmlGenericControl rowControl = new HtmlGenericControl("ul");
            rowControl.Attributes.Add("class", "ImageZoomPagerRow");
            HtmlGenericControl cellControl = new HtmlGenericControl("li");
            cellControl.Attributes.Add("class", "ImageZoomPagerCell");
            cellControl.Controls.Add(_container);
            rowControl.Controls.Add(cellControl);

            element.Controls.Add(rowControl);
        }

        /// <summary>
        /// Creates a gallery entry with the shared settings. Thumbnail and zoomed image use the
        /// same url, and the alternate text is empty.
        /// </summary>
        private ImageZoomEntry GetZoomEntry(string id, string imgUrl, string description) {
            using (ImageZoomEntry zoomEntry = new ImageZoomEntry(this)) {
                zoomEntry.ID = id;
                SetImageZoomProperties(zoomEntry);
                zoomEntry.ImageUrl = imgUrl;
                zoomEntry.AlternateText = "";
                zoomEntry.Description = description;
                zoomEntry.BigImageUrl = imgUrl;

                return zoomEntry;
            }
        }

        /// <summary>
        /// Reads the image urls and descriptions from the bound data and builds the gallery.
        /// </summary>
        /// <param name="retrievedData">The data retrieved from the data source.</param>
        protected override void PerformDataBinding(IEnumerable retrievedData) {
            // Turns each bound item into a url and a description read by property name, stores
            // both lists in view state, then rebuilds the children.
            base.PerformDataBinding(retrievedData);

            if (retrievedData != null) {
                List<string> urls = new List<string>();
                List<string> descriptions = new List<string>();
                string url = string.Empty;
                string description = string.Empty;

                // The lists stay aligned by index. An item whose url is blank is skipped together
                // with its description, so urls[k] and descriptions[k] always come from the same
                // item. With an empty DataUrlField every item is skipped.
                foreach (object item in retrievedData) {
                    if (DataUrlField.Length > 0)
                        url = DataBinder.GetPropertyValue(item, DataUrlField, null);
                    if (DataDescriptionField.Length > 0)
                        description = DataBinder.GetPropertyValue(item, DataDescriptionField, null);

                    // A whitespace-only url such as "  " counts as blank and is skipped.
                    if (url.Trim() != string.Empty) {
                        urls.Add(url);
                        descriptions.Add(description);
                    }
                }

                // The setter also updates an existing adapter builder, so the following rebuild
                // pages the new list rather than the old one.
                InternalDataSource = urls;
                DataDescriptionList = descriptions;

                // Raising DataBinding here runs ImageZoom_DataBinding if OnInit attached it, which
                // makes a fresh builder and updates the pager before the hierarchy is built.
                OnDataBinding(EventArgs.Empty);
                // Existing children are cleared before the rebuild, so a hierarchy built earlier
                // in CreateChildControls is not doubled. The watermark field goes back first.
                Controls.Clear();
                Controls.Add(new HiddenField {Value = WatermarkText, ID = "_izwmtxt"});
                CreateControlHierarchy(true);
            }

            // The children are marked as built only when rows exist. An empty result leaves
            // ChildControlsCreated unset, so CreateChildControls can run again later.
            if (InternalDataSource.Count > 0)
                ChildControlsCreated = true;
        }

        #endregion
        #region Data property return from database

        /// <summary>
        /// Gets or sets style folder
        /// </summary>
        [Bindable(true),
         Category("Appearance"),
         Editor(typeof (UrlEditor), typeof (UITypeEditor)),
         Description("Gets or sets style folder")]
        public string StyleFolder {
            // Defaults to "" when unset, which many methods read as "use the embedded simple
            // style".
            get {
                object o = ViewState["_StyleFolder"];
                return o != null ? (string) o : "";
            }
            set {
                // The value is trimmed and "~" paths are resolved before storing, so readers
                // always get a client-usable url. A null value is not accepted, since Trim is
                // called on it.
                string val = value.Trim();
                if (val.IndexOf("~") == 0)
                    val = ResolveUrl(val);

                ViewState["_StyleFolder"] = val;
            }
        }

        /// <summary>
        /// Gets or sets style folder for pagesize and image size selectors
        /// </summary>
        [Bindable(true),
         Category("Appearance"),
         Editor(typeof (UrlEditor), typeof (UITypeEditor)),
         Description("Gets or sets style folder for pagesize and image size selectors")]
        public string SizeSelectorStyle {
            // The folder style applied to both size drop-downs by InstantiateTemplate; empty means
            // they keep their own default.
            get {
                object o = ViewState["_dropStyleFolder"];

                if (o == null) {
                    return string.Empty;
                }

                return (string) o;
            }
            set { ViewState["_dropStyleFolder"] = value; }
        }

        internal DisplayStyle DisplayStyle {
            get { return DisplayStyle.ListView; }
            set { ViewState["__displayStyle"] = value; }
        }

        /// <summary>
        /// Get or Sets the ImageUrl.
        /// </summary>
        [Editor(typeof (UrlEditor), typeof (UITypeEditor)),
         Category("Appearance"),
         Bindable(true),
         Description("Get or Sets the ImageUrl.")]
        public string ImageUrl {
            // Holds the value as resolved by the setter, not the text that was assigned.
            get { return _imageUrl; }
            // Normalises the url, then decides single or gallery mode from the disk. It also
            // resets ChildControlsCreated so the next render rebuilds the children.
            set {
                string val = value.Trim();
                // Relative urls to .aspx, .php or .ashx pages are first turned into absolute
                // http(s) urls, so they take the absolute branch below and are never mapped to
                // disk.
                val = ResolveServerSide(val);
                // Absolute urls are used as they stand, with no disk check, so they never switch
                // on gallery mode here.
                if (val.StartsWith("http://") || val.StartsWith("https://")) {
                    IsPathAbsolute = true;
                    _imageUrl = val;
                } else {
                    if (val.IndexOf("~") == 0)
                        val = ResolveUrl(val);

                    _imageUrl = val;
                    // Outside the designer the path is mapped to disk. A directory switches
                    // gallery mode on; a file switches it off. Any failure while mapping or
                    // reading attributes is rethrown as a general "Incorrect path in ImageUrl"
                    // exception.
                    if (!DesignMode) {
                        try {
                            FileInfo f = new FileInfo(Context.Server.MapPath(val));
                            // _imageUrl is assigned before this line on purpose: the MultiMode
                            // setter reads it and, when it is set, loads the folder's file names
                            // through GetFiles.
                            MultiMode = f.Attributes == FileAttributes.Directory;
                        } catch (Exception) {
                            throw new Exception("Incorrect path in ImageUrl");
                        }
                    }
                }
                ChildControlsCreated = false;
            }
        }

        internal bool IsPathAbsolute { get; set; }

        internal bool IsImageStream { get; set; }

        /// <summary>
        /// Gets or sets the big image url in single mode
        /// </summary>
        [Editor(typeof (UrlEditor), typeof (UITypeEditor)),
         Category("Appearance"),
         Bindable(true),
         Description("Gets or sets the big image url in single mode")]
        public string BigImageUrl {
            // Used only in single mode; when empty, CreateControlHierarchy falls back to ImageUrl.
            get { return _bigImageUrl; }
            set {
                string val = value;

                // Resolved like ImageUrl: server-side page urls become absolute, then "~" paths
                // are resolved. No disk check is made and the mode does not change.
                val = ResolveServerSide(val);

                if (val.IndexOf("~") == 0)
                    val = ResolveUrl(val);

                _bigImageUrl = val;
                ChildControlsCreated = false;
            }
        }

        private object _imageStream;

        /// <summary>
        /// Image in bynary format
        /// </summary>
        [Bindable(true),
         Category("Appearance"),
         Description("Image in bynary format")]
        internal object ImageStream {
            get { return _imageStream; }
            set {
                _imageStream = value;
                if (_imageStream != null) {
                    IsImageStream = false;
                }
                ChildControlsCreated = false;
            }
        }

        [Bindable(true),
         Category("Appearance"),
         DefaultValue(100),
         Description("Thumbnail height")]
        public int ThumbnailHeight {
            get {
                // Defaults to 100 when unset. The value is read with Convert.ToInt32, so a stored
                // value of any convertible type works.
                return ViewState["ThumbnailHeight"] == null ? 100 : Convert.ToInt32(ViewState["ThumbnailHeight"]);
            }
            set { ViewState["ThumbnailHeight"] = value; }
        }

        [Bindable(true),
         Category("Appearance"),
         DefaultValue(100),
         Description("Thumbnail width")]
        public int ThumbnailWidth {
            get { return ViewState["Thumbnailwidth"] == null ? 100 : Convert.ToInt32(ViewState["Thumbnailwidth"]); }
            set { ViewState["Thumbnailwidth"] = value; }
        }

        /// <summary>
        /// Sets BigImage size       
        /// </summary>
        [Category("Appearance"),
         Description("Sets BigImage size options"),
         DefaultValue(BigImageSize.Default)]
        public BigImageSize BigImageSize { get; set; }

        /// <summary>
        /// BigImage height. 
        /// </summary>
        [
            Bindable(true),
            Category("Appearance"),
            DefaultValue(400),
            Description("BigImage height")
        ]
        public int BigImageHeight {
            get {
                return ViewState["BigImageHeight"] == null ? 400 : Convert.ToInt32(ViewState["BigImageHeight"]);
            }
            set { ViewState["BigImageHeight"] = value; }
        }

        /// <summary>
        /// BigImage width.
        /// </summary>
        [
            Bindable(true),
            Category("Appearance"),
            DefaultValue(400),
            Description("BigImage width")
        ]
        public int BigImageWidth {
            get { return ViewState["BigImageWidth"] == null ? 400 : Convert.ToInt32(ViewState["BigImageWidth"]); }
            set { ViewState["BigImageWidth"] = value; }
        }

        /// <summary>
        /// Gets or sets image description which will be shown in zooming panel
        /// </summary>
        [Category("Appearance"),
         Bindable(true),
         Description(" Gets or sets image description which will be shown in zooming panel")]
        public string Description { get; set; }

        /// <summary>
        /// Enables/disables the displaying of the loading message.
        /// </summary>
        [Category("Settings"),
         Bindable(true),
         DefaultValue(true),
         Description("Enables/disables the displaying of the loading message.")]
        public bool ShowLoading { get; set; }

        /// <summary>
        /// Sets the z-index css property for the Big Image.
        /// </summary>
        [
            Category("Settings"),
            DefaultValue("1000"),
            Bindable(true),
            Description("Sets the z-index css property for the Big Image.")
        ]
        public int zIndex { get; set; }

        /// <summary>
        /// Gets or sets the zoomin effect.
        /// </summary>
        [Category("Settings"),
         Bindable(true),
         DefaultValue(ImageZoomEffects.Zooming),
         Description(" Gets or sets the zoomin effect.")]
        public ImageZoomEffects Effect { get; set; }

        /// <summary>
        /// Describe the way by which image is served.
        /// </summary>
        [Category("Settings"),
         Bindable(true),
         DefaultValue(RenderingModes.Default),
         Description("Describe the way by which image is served.")]
        public RenderingModes RenderingMode { get; set; }

        /// <summary>
        /// Name of ImageHandler if using custom HttpHandler.
        /// </summary>
        [Category("Settings"),
         Bindable(true),
         DefaultValue("ImageZoomHandler.ashx"),
         Description("Name of ImageHandler if using custom HttpHandler.")]
        public string HttpHandlerName {
            // Both the stored name and the default "ImageZoomHandler.ashx" pass through
            // ResolveUrl, so a relative name is resolved against the control's location.
            get {
                object o = ViewState["_HttpHandlerName"];

                return o != null ? ResolveUrl((string) o) : ResolveUrl("ImageZoomHandler.ashx");
            }
            set { ViewState["_HttpHandlerName"] = value; }
        }

        internal bool ShowWaterMark { get; set; }

        /// <summary>
        /// Watermark text shown on big image
        /// </summary>
        [Category("Appearance"),
         Bindable(true),
         DefaultValue(""),
         Description("Watermark text shown on big image")]
        public string WatermarkText {
            get {
                object o = ViewState["_WaterMarkText"];

                return o != null ? o.ToString() : "";
            }
            // A non-empty text switches ShowWaterMark on. An empty value assigned later does not
            // switch it off again.
            set {
                if (!string.IsNullOrEmpty(value))
                    ShowWaterMark = true;
                ViewState["_WaterMarkText"] = value;
            }
        }

        /// <summary>
        /// Gets or sets opacity of background
        /// </summary>
        [Category("Appearance"),
         Bindable(true),
         DefaultValue("25"),
         Description(" Gets or sets opacity of background")]
        public int BackgroundOpacity { get; set; }

        /// <summary>
        /// Gets or sets zooming time
        /// </summary>
        [Category("Settings"),
         Bindable(true),
         DefaultValue("200"),
         Description(" Gets or sets zooming time")]
        public int ZoomTime { get; set; }

        /// <summary>
        /// Gets or sets number of frame render
        /// </summary>
        [Category("Settings"),
         Bindable(true),
         DefaultValue("15"),
         Description(" Gets or sets number of frame render")]
        public int NumberOfFrames { get; set; }

        /// <summary>
        /// Gets or sets position of zoom image.
        /// </summary>
        [Category("Layout"),
         Bindable(true),
         DefaultValue(ImageZoomPositions.SCREEN_CENTER),
         Description(" Gets or sets position of zoom image.")]
        public ImageZoomPositions Position { get; set; }

        /// <summary>
        /// Sets position of zoom image ralative to small one when Position property is set to "RELATIVE" 
        /// </summary>
        [Category("Layout"),
         Bindable(true),
         DefaultValue(0),
         Description("Sets position of zoom image ralative to small one when Position property is set to \"RELATIVE\" ")
        ]
        public int RelativeLeft { get; set; }

        /// <summary>
        /// Sets position of zoom image ralative to small one when Position property is set to "RELATIVE" 
        /// </summary>
        [Category("Layout"),
         Bindable(true),
         DefaultValue(0),
         Description("Sets position of zoom image ralative to small one when Position property is set to \"RELATIVE\" ")
        ]
        public int RelativeTop { get; set; }

        /// <summary>
        /// Property used for showing/hiding the footer of the ImageGallery.
        /// </summary>
        [Category("Layout"),
         Bindable(true),
         DefaultValue(true),
         Description("Property used for showing/hiding the footer of the ImageGallery.")]
        public bool ShowFooter {
            // Unset means true, so the footer with its pager shows by default.
            get {
                object o = ViewState["_ShowFooter"];
                return o == null ? true : (bool) o;
            }
            set { ViewState["_ShowFooter"] = value; }
        }

        /// <summary>
        /// Whether to show the image's description in the watermark of the thumbnail.
        /// </summary>
        [Category("Appearance"),
         Bindable(true),
         DefaultValue(false),
         Description("Whether to show the image's description in the watermark of the thumbnail."),
        ]
        public bool ThumbnailWatermark {
            // The nullable cast yields null when the key is missing, so ?? supplies the default.
            // The same pattern gives the defaults WhiteSmoke, "verdana", 12 and Bold below.
            get { return (bool?) ViewState["ThumbnailWatermark"] ?? false; }
            set { ViewState["ThumbnailWatermark"] = value; }
        }

        /// <summary>
        /// Color of the thumbnail's watermark.
        /// </summary>
        [Category("Appearance"),
         Bindable(true),
         DefaultValue(typeof(Color), "WhiteSmoke"),
         Description("Color of the thumbnail's watermark."),
        ]
        public Color ThumbnailWatermarkColor
        {
            get { return (Color?) ViewState["ThumbnailWatermarkColor"] ?? Color.WhiteSmoke; }
            set { ViewState["ThumbnailWatermarkColor"] = value; }
        }

        /// <summary>
        /// Font family of the thumbnail's watermark.
        /// </summary>
        [Category("Appearance"),
         Bindable(true),
         DefaultValue("verdana"),
         Description("Font family of the thumbnail's watermark."),
        ]
        public string ThumbnailWatermarkFontFamily {
            get { return (string) ViewState["ThumbnailWatermarkFontFamily"] ?? "verdana"; }
            set { ViewState["ThumbnailWatermarkFontFamily"] = value; }
        }

        /// <summary>
        /// Font size of the thumbnail's watermark.
        /// </summary>
        [Category("Appearance"),
         Bindable(true),
         DefaultValue(12),
         Description("Font size of the thumbnail's watermark."),
        ]
        public int ThumbnailWatermarkFontSize
        {
            get { return (int?) ViewState["ThumbnailWatermarkFontSize"] ?? 12; }
            set { ViewState["ThumbnailWatermarkFontSize"] = value; }
        }

        /// <summary>
        /// Font style of the thumbnail's watermark.
        /// </summary>
        [Category("Appearance"),
         Bindable(true),
         DefaultValue(typeof(FontStyle), "Bold"),
         Description("Font style of the thumbnail's watermark."),
        ]
        public FontStyle ThumbnailWatermarkFontStyle
        {
            get { return (FontStyle?) ViewState["ThumbnailWatermarkFontStyle"] ?? FontStyle.Bold; }
            set { ViewState["ThumbnailWatermarkFontStyle"] = value; }
        }

        /// <summary>
        /// Property used for showing/hiding the footer of the ImageGallery.
        /// </summary>
        [Category("Layout"),
         Bindable(true),
         DefaultValue(true),
         Description("Property used for showing/hiding the footer of the ImageGallery.")]
        public bool ShowHeader {
            get {
                object o = ViewState["_ShowHeader"];
                return o == null ? true : (bool) o;
            }
            set { ViewState["_ShowHeader"] = value; }
        }

        private Panel _pageNumPanel;
        private Panel _pageDataPanel;

        /// <summary>
        /// Number of columns per page in table layout. 
        /// </summary>
        [Category("Layout"),
         Bindable(true),
         DefaultValue(4),
         Description("Number of columns per page in table layout.")]
        private int Columns {
            // Without a stored value and with paging off, the column count is derived so the given
            // row count holds every item. For example, 10 items with the default 4 rows give 10/4
            // = 2, remainder 2, so 3 columns. A result of 0, as with no items, is raised to 1.
            // Unlike Rows, the derived value is not saved.
            get {
                object columns = ViewState["PageColumns"];

                if (columns == null && !AllowPaging) {
                    int totalItems = InternalDataSource.Count;
                    int totalColumns = 0;
                    int rowCount = ViewState["PageRows"] == null ? 4 : Rows;
                    if (totalItems > 0) {
                        if (rowCount == 0) rowCount = 1;
                        totalColumns = totalItems/rowCount;
                    }

                    int remainder = totalItems%rowCount;
                    if (remainder > 0)
                        totalColumns = totalColumns + 1;

                    columns = totalColumns;
                }
                if (columns != null && (int) columns == 0) columns = 1;

                return columns != null ? (int) columns : 4;
            }
            set { ViewState["PageColumns"] = value; }
        }


        /// <summary>
        /// Number of rows per page in table layout.
        /// </summary>
        [Category("Layout"),
         Bindable(true),
         DefaultValue(4),
         Description("Number of rows per page in table layout.")]
        private int Rows {
            // Mirror of Columns: with no stored value and paging off, rows = ceil(items /
            // columns). For example, 10 items and 4 columns give 3 rows. The derived value is
            // written to view state, so later reads, Columns included, see it as stored. A stored
            // or derived 0 reads as 1.
            get {
                object rows = ViewState["PageRows"];
                if (rows == null && !AllowPaging) {
                    int totalItems = InternalDataSource.Count;
                    int totalRows = 0;
                    int columnCount = ViewState["PageColumns"] == null ? 4 : Columns;
                    if (totalItems > 0) {
                        if (columnCount == 0) columnCount = 1;
                        totalRows = totalItems/columnCount;
                    }
                    int remainder = totalItems%columnCount;
                    if (remainder > 0)
                        totalRows = totalRows + 1;

                    rows = totalRows;
                    ViewState["PageRows"] = rows;
                }
                if (rows != null && (int) rows == 0) rows = 1;

                return rows != null ? (int) rows : 4;
            }
            set { ViewState["PageRows"] = value; }
        }


        /// <summary>
        /// It represents the internal data source used by the paging component.
        /// </summary>
        private List<string> InternalDataSource {
            // The field is filled from view state once, on first read, while it is still empty.
            // Setting the property writes both and hands the new list to the paging builder, so
            // the gallery pages the new list.
            get {
                if (ViewState["_dataSource"] != null && _dataSource.Count == 0) {
                    _dataSource = ViewState["_dataSource"] as List<string>;
                }
                return _dataSource;
            }
            set {
                ViewState["_dataSource"] = _dataSource = value;
                if (_builder != null) _builder.Source = value;
            }
        }

        [Browsable(false)]
        public override object DataSource {
            get { return base.DataSource; }
            set { base.DataSource = value; }
        }

        /// <summary>
        /// Specifies if the IZ is in multimode or in single mode
        /// </summary>
        [DefaultValue(false),
         Description("Specifies if the IZ is in multimode or in single mode")]
        internal bool MultiMode {
            // Before the mode is stored, gallery mode is inferred as no ImageUrl plus a
            // DataUrlField. After that, the stored value wins.
            get {
                if (ViewState["_MultiMode"] == null) {
                    _multiMode = ImageUrl == string.Empty && !string.IsNullOrEmpty(DataUrlField);
                } else {
                    _multiMode = (bool) ViewState["_MultiMode"];
                }
                return _multiMode;
            }
            // ImageZoomEntry.MultiMode is a static member, so this assignment reaches every entry
            // in the application, not only this control's. With a url already set, the folder
            // listing becomes the data source.
            set {
                ImageZoomEntry.MultiMode = value;
                ViewState["_MultiMode"] = value;
                if (_imageUrl != string.Empty) {
                    InternalDataSource = GetFiles();
                }
            }
        }

        /// <summary>
        /// Enables/disables the callback mode
        /// </summary>
        [Category("Settings"),
         DefaultValue(false),
         Description("Enables/disables the callback mode")]
        public bool CallbackMode {
            // Unset means off, so paging uses postbacks and server click handlers unless this is
            // set.
            get {
                object o = ViewState["CallbackMode"];
                return o == null ? false : (bool) o;
            }
            set { ViewState["CallbackMode"] = value; }
        }

        internal StringBuilder EntryScripts { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool IsCallback { get; set; }

        /// <summary>
        /// Image url field in datasource
        /// </summary>
        [Bindable(true),
         Category("Data"),
         Description("Image url field in datasource")]
        public string DataUrlField { get; set; }

        /// <summary>
        /// Image description field in datasource.
        /// </summary>
        [Bindable(true),
         Category("Data"),
         Description("Image description field in datasource.")]
        public string DataDescriptionField { get; set; }

        /// <summary>
        /// Image category field in datasource.
        /// </summary>
        [Bindable(true),
         Category("Data"),
         Description("Image category field in datasource.")]
        public string DataCategoryField { get; set; }

        private List<string> DataDescriptionList {
            // The list is created lazily and kept in view state, so descriptions from the last
            // binding survive postbacks alongside the urls.
            get {
                if (ViewState["DataDescriptionList"] == null) {
                    ViewState["DataDescriptionList"] = new List<string>();
                }
                return ViewState["DataDescriptionList"] as List<string>;
            }
            set { ViewState["DataDescriptionList"] = value; }
        }

        /// <summary>
        /// Show/Hide the Image Size selection drop-down
        /// </summary>
        [Category("Settings"),
         DefaultValue(true),
         Description("Show/Hide the Image Size selection drop-down")]
        public bool AllowImageSizeSelection {
            get { return _isImageSizeSelectorVisible; }
            set { _isImageSizeSelectorVisible = value; }
        }

        /// <summary>
        /// Client ids of the entries built by the last GetGalleryControl or single-mode build, in
        /// display order. RegisterScript turns them into a client array.
        /// </summary>
        private readonly List<string> _entryClientIds = new List<string>();

        /// <summary>
        /// The options for the ImageSize drop-down list.
        /// </summary>
        [Category("Settings"),
         Bindable(true),
         DefaultValue("50X50,100X100,150X150,200X200"),
         Description("The options for the ImageSize drop-down list.")]
        public string ImageSizeOptions {
            // A comma-separated list of "WxH" sizes. FillImageSizeSelector may rewrite it to
            // include the current thumbnail size.
            get {
                object o = ViewState["ImageSizeOptions"];

                return o != null ? o.ToString() : "50X50,100X100,150X150,200X200";
            }
            set { ViewState["ImageSizeOptions"] = value; }
        }

        /// <summary>
        /// Show/Hide the buttons for changing the page.
        /// </summary>
        [Category("Paging"),
         Bindable(true),
         DefaultValue(true),
         Description("Show/Hide the buttons for changing the page.")]
        public bool AllowPaging {
            // Unset means paging follows the mode: on in gallery mode, off in single mode.
            get {
                if (ViewState["_EnablePaging"] == null) {
                    _allowPaging = MultiMode;
                } else {
                    _allowPaging = (bool) ViewState["_EnablePaging"];
                }
                return _allowPaging;
            }
            set { ViewState["_EnablePaging"] = value; }
        }

        /// <summary>
        /// The options for the PageSize drop-down list.
        /// </summary>
        [Category("Paging"),
         Bindable(true),
         DefaultValue("5,10,15,20,30,40,50"),
         Description("The options for the PageSize drop-down list.")]
        public string PageSizeOptions {
            get {
                object o = ViewState["PageSizeOptions"];

                return o != null ? o.ToString() : "5,10,15,20,30,40,50";
            }
            set { ViewState["PageSizeOptions"] = value; }
        }


        /// <summary>
        /// The one starting index of page that is displayed in the ImageZoom.
        /// </summary>
        [Category("Paging"),
         Bindable(true),
         DefaultValue(1),
         Description("The one starting index of page that is displayed in the ImageZoom.")]
        public int CurrentPageIndex {
            // One-based; unset reads as 1. It is not clamped here, so callers keep it within 1 and
            // TotalPagesToShow.
            get {
                int retValue = 1;

                object o = ViewState["CurrentPage"];
                if (o != null)
                    retValue = Convert.ToInt32(o);
                return retValue;
            }
            set { ViewState["CurrentPage"] = value; }
        }

        /// <summary>
        /// The field starts at 10, but the constructor sets it to 5. It is not kept in view state,
        /// so a value changed at run time is lost on the next request unless set again.
        /// </summary>
        private int _numberOfPagesShown = 10;

        /// <summary>
        /// Sets the number of pages displayed in the footer.
        /// </summary>
        [Category("Paging"),
         DefaultValue(5),
         Description("Sets the number of pages displayed in the footer.")]
        public int NumberOfPagesShown {
            get { return _numberOfPagesShown; }
            set { _numberOfPagesShown = value; }
        }


        /// <summary>
        /// The number of images to be displayed on a page.
        /// </summary>
        [Category("Paging"),
         Bindable(true),
         DefaultValue(5),
         Description("The number of images to be displayed on a page.")]
        public int PageSize {
            // Defaults to 5, and the value read is written back to view state on every read. The
            // stored value is parsed from its string form, so it must be an integer.
            get {
                int retValue = 5;

                object o = ViewState["__pageSize"];

                if (o != null) {
                    retValue = int.Parse(o.ToString());
                }

                if (DisplayStyle == DisplayStyle.Table) {
                    int totalPageSize = Rows*Columns;

                    if (retValue > totalPageSize) {
                        int rw = retValue/Columns;

                        if (retValue%Columns > 0) {
                            rw = rw + 1;
                        }
                        Rows = rw;
                    }
                }

                ViewState["__pageSize"] = retValue;

                return retValue;
            }
            set { ViewState["__pageSize"] = value; }
        }

        /// <summary>
        /// Show/Hide the Page Size selection drop-down.
        /// </summary>
        [Category("Paging"),
         Bindable(true),
         DefaultValue(true),
         Description("Show/Hide the Page Size selection drop-down.")]
        public bool AllowPageSizeSelection {
            get { return _isPageSizeSelectorVisible; }
            set { _isPageSizeSelectorVisible = value; }
        }

        #endregion

        #region Paging Implementation and Support

        private OboutDropDownList ImageSizeSelector {
            get { return _imageSizeSelector; }
        }

        private LinkButton FirstButton {
            get { return _first; }
        }

        private LinkButton LastButton {
            get { return _last; }
        }

        private LinkButton PreviousButton {
            get { return _previous; }
        }

        private LinkButton NextButton {
            get { return _next; }
        }

        private Label PageNumberLabel {
            get { return _pageNum; }
        }

        private OboutDropDownList PageSizeSelector {
            get { return _pageSizeSelector; }
        }

        /// <summary>
        /// Pagers the container.
        /// </summary>
        /// <value>The pagers container.</value>
        private Control PagerContainer { get; set; }

        /// <summary>
        /// Template for change number of rows and columns.
        /// </summary>
        /// <value>The layout.</value>
        [TemplateContainer(typeof (LayoutContainer))]
        private ITemplate Layout {
            // Without a custom template a DefaultPagerLayout is created on every read;
            // InstantiateTemplate looks up its controls by fixed ids.
            get { return _layout ?? new DefaultPagerLayout(this); }
            set { _layout = value; }
        }

        /// <summary>
        /// Gets a collection of Adapter objects.
        /// </summary>
        /// <value></value>
        private AdapterCollection Adapters { get; set; }

        /// <summary>
        /// The total number of items from the adapter.
        /// </summary>
        private int TotalItems {
            // Reading the total creates the builder on demand, so this property also works before
            // any data binding.
            get {
                if (_builder == null) {
                    CreateBuilder();
                }
                return _builder.Adapter.TotalCount;
            }
        }

        internal int TotalPagesToShow {
            // Rounds up so a partial page counts. For example, 23 items at page size 5 give 4.6,
            // so 5 pages. No items give 0 pages.
            get { return Convert.ToInt32(Math.Ceiling((double) TotalItems/PageSize)); }
        }

        private int StartRow {
            // One-based number of the first item on the current page. For example, page 3 at page
            // size 5 starts at 11.
            get { return PageSize*(CurrentPageIndex - 1) + 1; }
        }
       
        /// <summary>
        /// Generates the pagers.
        /// </summary>
        private void GeneratePagers() {
            GeneratePagers(_pageNumPanel);
        }

        private int PagerSequence {
            // The one-based group of page buttons that holds the current page. For example, page 7
            // with 5 buttons per group is group ceil(7/5) = 2.
            get { return Convert.ToInt32(Math.Ceiling((double) CurrentPageIndex/NumberOfPagesShown)); }
        }

        private int NumberOfPagersToGenerate {
            // The last page number of that group, here 2 * 5 = 10; GeneratePagers stops at it or
            // at the last page, whichever is lower.
            get { return PagerSequence*NumberOfPagesShown; }
        }

        private bool ShowPager {
            // A single page needs no buttons. Zero pages still count as showable, but then the
            // button loop adds nothing.
            get { return TotalPagesToShow != 1; }
        }

        private bool IsPreviousVisible {
            get { return CurrentPageIndex != 1; }
        }

        private bool IsNextVisible {
            get { return CurrentPageIndex != TotalPagesToShow; }
        }

        private readonly Label _pageNum;
        /// <summary>
        /// Enable/disable disk caching.
        /// </summary>
        [Category("Settings"),
         DefaultValue(false),
         Description("Enable/disable disk caching.")]
        public bool EnableCacheDirectory {
            get {
                object o = ViewState["cachDir"];
                if (o != null)
                    return Convert.ToBoolean(o);
                return false;
            }
            // Besides storing the flag, this sets a static member of ImageZoomEntry, so the
            // setting applies to every entry in the application.
            set {
                ViewState["cachDir"] = value;
                ImageZoomEntry.EnableDiskCaching = value;
            }
        }

        /// <summary>
        /// Sets a particular folder to save cached images.
        /// </summary>
        [Category("Settings"),
         DefaultValue("Image containing folder"),
         Description("Sets a particular folder to save cached images.")]
        public string CacheDirectory {
            get {
                object o = ViewState["cachDirName"];

                return o != null ? o.ToString() : string.Empty;
            }
            set { ViewState["cachDirName"] = value; }
        }

        private bool HasParentControlCalledDataBinding {
            // True once any path has created the adapter builder. Update does nothing before that.
            get { return _builder != null; }
        }

        /// <summary>
        /// Shows or hides the paging buttons and updates the page information text.
        /// </summary>
        private void ApplyDataSensitivityRules() {
            // Only gallery mode with paging and footer has pager controls. Without them, or when
            // the template supplied no First button, nothing is changed.
            if (!AllowPaging || !ShowFooter || !MultiMode) return;

            if (FirstButton == null) return;

            // The first and previous buttons hide on page 1, and the next and last buttons hide on
            // the last page.
            FirstButton.Visible = IsPreviousVisible;
            PreviousButton.Visible = IsPreviousVisible;
            LastButton.Visible = IsNextVisible;
            NextButton.Visible = IsNextVisible;

            SetPagingImages();
            GeneratePagers();

            // With the page size selector shown, the label gives only the range. For example,
            // StartRow 11, size 5 and 13 items give " 11 to 13 of 13", since the range end 15 is
            // capped at the total.
            if (AllowPageSizeSelection) {
                PageNumberLabel.Text = string.Format(" {0} to {1} of {2}", StartRow,
                                                     StartRow + PageSize - 1 > TotalItems ? TotalItems : StartRow + PageSize - 1,
                                                     TotalItems);
                return;
            }

            if (_pageSizeSelector != null) {
                _pageSizeSelector.Parent.Visible = false;
            }

            if (PageNumberLabel != null) {
                // Without that selector, its container is hidden above and the label also states
                // the page size, as in "Images per page:5 - 11 to 13 of 13".
                PageNumberLabel.Text = string.Format("Images per page:{0} - {1} to {2} of {3}", PageSize, StartRow,
                                                     StartRow + PageSize - 1 > TotalItems ? TotalItems : StartRow + PageSize - 1,
                                                     TotalItems);
            }
        }

        /// <summary>
        /// Generates the page number buttons inside the given control.
        /// </summary>
        /// <param name="control">The control holding the page buttons.</param>
        private void GeneratePagers(Control control) {
            // The button panel and the info panel are cleared before refilling, and the page label
            // goes back first, so repeated calls do not pile up buttons.
            control.Controls.Clear();
            _pageDataPanel.Controls.Clear();
            _pageDataPanel.Controls.Add(PageNumberLabel);

            if (!ShowPager) return;

            // Only the current group is drawn. For page 7, 5 per group and 8 pages, the buttons
            // are 6, 7 and 8, since 8 is below the group end of 10.
            for (int pageIndex = (PagerSequence - 1)*NumberOfPagesShown + 1;
                 pageIndex <= NumberOfPagersToGenerate && pageIndex <= TotalPagesToShow;
                 pageIndex++) {
                HtmlGenericControl holder = new HtmlGenericControl("div");
                // The current page's button gets the "ob_IZPBS" class and every other button gets
                // "ob_IZPBN".
                if (pageIndex != CurrentPageIndex) {
                    holder.Attributes.Add("class", "ob_IZPBN");
                } else {
                    holder.Attributes.Add("class", "ob_IZPBS");
                }

                // The button's ID is its page number, which Pager_Click parses back into
                // CurrentPageIndex.
                LinkButton pageButton = new LinkButton {Text = pageIndex.ToString(), ID = pageIndex.ToString()};
                holder.Controls.Add(pageButton);
                control.Controls.Add(holder);

                // In callback mode the button's href calls the client page function, and a startup
                // script defines a per-button function that issues the callback with IZOnPaged as
                // the result handler. Otherwise a postback click runs Pager_Click.
                if (CallbackMode) {
                    StringBuilder pageScript = new StringBuilder();
                    pageScript.Append("var iz" + pageButton.ClientID);
                    string callbackRef = Page.ClientScript.GetCallbackEventReference(this, "arg",
                                                                                     ClientID + ".IZOnPaged",
                                                                                     "context", "OboutIZ_CallbackError", true);
                    pageButton.Attributes.Add("href",
                                              string.Format("javascript:{0}.page(" + pageIndex + ")", ClientID));
                    pageScript.Append(" = function(arg,context){ " + callbackRef + "};");
                    Page.ClientScript.RegisterStartupScript(typeof (ImageZoom), "_izP" + ClientID + pageIndex,
                                                            pageScript.ToString(), true);
                } else {
                    pageButton.Click += Pager_Click;
                }
            }
        }

        /// <summary>
        /// Puts the default images on the paging buttons when no style folder is set.
        /// </summary>
        private void SetPagingImages() {
            // All four buttons are emptied first. Only when no style folder is set do they get the
            // embedded arrow images; with a folder they stay empty.
            NextButton.Controls.Clear();
            LastButton.Controls.Clear();
            FirstButton.Controls.Clear();
            PreviousButton.Controls.Clear();

            if (StyleFolder != string.Empty) return;

            HtmlImage nextImage = new HtmlImage();
            nextImage.Border = 0;
            nextImage.Src = Page.ClientScript.GetWebResourceUrl(typeof (ImageZoom),
                                                                "DrameTec.ImageZoom.Resources.style.next.png");
            HtmlImage lastImage = new HtmlImage();
            lastImage.Border = 0;
            lastImage.Src = Page.ClientScript.GetWebResourceUrl(typeof (ImageZoom),
                                                                "DrameTec.ImageZoom.Resources.style.last.png");
            HtmlImage prevImage = new HtmlImage();
            prevImage.Border = 0;
            prevImage.Src = Page.ClientScript.GetWebResourceUrl(typeof (ImageZoom),
                                                                "DrameTec.ImageZoom.Resources.style.prev.png");
            HtmlImage firstImage = new HtmlImage();
            firstImage.Border = 0;
            firstImage.Src = Page.ClientScript.GetWebResourceUrl(typeof (ImageZoom),
                                                                 "DrameTec.ImageZoom.Resources.style.first.png");

            NextButton.Controls.Add(nextImage);
            LastButton.Controls.Add(lastImage);
            FirstButton.Controls.Add(firstImage);
            PreviousButton.Controls.Add(prevImage);
        }

        /// <summary>
        /// Fills the page size drop-down, inserting the current page size when it is not among the options.
        /// </summary>
        private void FillPageSizeSelector() {
            // Lists the configured sizes and slots the current size in before the first larger
            // option when it is missing. For example, options "5,10,15,20" and size 12 give
            // "5,10,12,15,20". The new list is saved back to PageSizeOptions.
            PageSizeSelector.Items.Clear();
            OboutDropDownList selector = PageSizeSelector;

            string[] options = PageSizeOptions.Split(',');
            string optionList = "," + PageSizeOptions + ",";
            bool found = true;
            int pageSize = PageSize;

            if (optionList.IndexOf("," + pageSize + ",") == -1) {
                found = false;
            }

            optionList = "";
            foreach (string option in options) {
                // Options are parsed as integers only while the current size is still to be
                // placed, so they must be integers up to that point.
                if (!found && Convert.ToInt32(option) > pageSize) {
                    selector.Items.Add(new ListItem(pageSize.ToString(), pageSize.ToString()));
                    optionList = optionList + pageSize + ",";
                    found = true;
                }
                selector.Items.Add(new ListItem(option, option));
                optionList = optionList + option + ",";
            }

            // The rebuilt list is stored, so an inserted size stays among the options on later
            // requests.
            PageSizeOptions = optionList.TrimEnd(',');
            selector.SelectedValue = pageSize.ToString();
        }

        /// <summary>
        /// Fills the image size drop-down, inserting the current thumbnail size when it is not among the options.
        /// </summary>
        private void FillImageSizeSelector() {
            // Like FillPageSizeSelector, but a missing current size is inserted in front of all
            // options. For example, 120X90 with the defaults gives
            // "120X90,50X50,100X100,150X150,200X200".
            ImageSizeSelector.Items.Clear();
            OboutDropDownList selector = ImageSizeSelector;

            string[] options = ImageSizeOptions.Split(',');
            string optionList = "," + ImageSizeOptions + ",";
            bool found = true;
            string imageSize = ThumbnailWidth + "X" + ThumbnailHeight;

            if (optionList.IndexOf("," + imageSize + ",") == -1) {
                found = false;
            }

            optionList = "";
            foreach (string option in options) {
                // On the first pass a missing size is added and the flag set, so the size goes in
                // exactly once and at the top.
                if (!found) {
                    selector.Items.Add(new ListItem(imageSize, imageSize));
                    optionList = optionList + imageSize + ",";
                    found = true;
                }
                optionList = optionList + option + ",";
                selector.Items.Add(new ListItem(option, option));
            }

            ImageSizeOptions = optionList.TrimEnd(',');
            selector.SelectedValue = imageSize;
        }

        #endregion

        #region Client Side Events

        /// <summary>
        /// Client-side function which is executed before the ZoomIn start
        /// </summary>
        [
            Category("Client-Side Events"),
            Bindable(true),
            Description("Client-side function which is executed before the ZoomIn start")
        ]
        public string OnBeforeZoomIn { get; set; }


        /// <summary>
        /// Client-side function which is executed before ZoomOut start.
        /// </summary>
        [
            Category("Client-Side Events"),
            Bindable(true),
            Description("Client-side function which is executed before ZoomOut start.")
        ]
        public string OnBeforeZoomOut { get; set; }

        /// <summary>
        /// Client-side function which is executed when big image is opened.
        /// </summary>
        [
            Category("Client-Side Events"),
            Bindable(true),
            Description("Client-side function which is executed when big image is opened.")
        ]
        public string OnZoomIn { get; set; }

        /// <summary>
        /// Client-side function which is executed when big image is closed.
        /// </summary>
        [
            Category("Client-Side Events"),
            Bindable(true),
            Description("Client-side function which is executed when big image is closed.")
        ]
        public string OnZoomOut { get; set; }

        /// <summary>
        /// Client-side function which is executed when clicked on small image.
        /// </summary>
        [
            Category("Client-Side Events"),
            Bindable(true),
            Description("Client-side function which is executed when clicked on small image.")
        ]
        public string OnImageClick { get; set; }

        /// <summary>
        /// Client-side function which is executed before clicked on small image.
        /// </summary>
        [
            Category("Client-Side Events"),
            Bindable(true),
            Description("Client-side function which is executed before clicked on small image.")
        ]
        public string OnBeforeImageClick { get; set; }

        /// <summary>
        /// Client-side function which is executed when clicked on big image.
        /// </summary>
        [
            Category("Client-Side Events"),
            Bindable(true),
            Description("Client-side function which is executed when clicked on big image.")
        ]
        public string OnBigImageClick { get; set; }

        /// <summary>
        /// Client-side function which is executed before big image clicked.
        /// </summary>
        [
            Category("Client-Side Events"),
            Bindable(true),
            Description("Client-side function which is executed before big image clicked.")
        ]
        public string OnBeforeBigImageClick { get; set; }

        /// <summary>
        /// Client-side function which is executed when clicked on background.
        /// </summary>
        [
            Category("Client-Side Events"),
            Bindable(true),
            Description("Client-side function which is executed when clicked on background.")
        ]
        public string OnBackgroundClick { get; set; }

        /// <summary>
        /// Client-side function which is executed before click on background processed.
        /// </summary>
        [
            Category("Client-Side Events"),
            Bindable(true),
            Description("Client-side function which is executed before click on background processed.")
        ]
        public string OnBeforeBackgroundClick { get; set; }

        /// <summary>
        /// Client-side function which is executed when clicked on close button.
        /// </summary>
        [
            Category("Client-Side Events"),
            Bindable(true),
            Description("Client-side function which is executed when clicked on close button.")
        ]
        public string OnCloseButtonClick { get; set; }

        /// <summary>
        /// Client-side function which is executed before click on close button executed.
        /// </summary>
        [
            Category("Client-Side Events"),
            Bindable(true),
            Description("Client-side function which is executed before click on close button executed.")
        ]
        public string OnBeforeCloseButtonClick { get; set; }

        #endregion  
        #region Helper methods

        /// <summary>
        /// Forwards to the three-argument overload with this control as sender and null event
        /// arguments.
        /// </summary>
        private void RaiseEvent(EventHandler e, object sender) {
            RaiseEvent(e, this, null);
        }

        /// <summary>
        /// Raising is skipped when no handler is attached, since the delegate is then null.
        /// </summary>
        private static void RaiseEvent(EventHandler e, object sender, PageChangedEventArgs args) {
            if (e != null)
                e(sender, args);
        }

        private static void RaiseEvent(PageDelegate e, object sender, PageChangedEventArgs args) {
            if (e != null)
                e(sender, args);
        }

        #endregion

        #region Implementation of the paging control

        /// <summary>
        /// The adapter builder that pages InternalDataSource. It is made by CreateBuilder from the
        /// registry, or directly by ImageZoom_DataBinding.
        /// </summary>
        private AdapterBuilder _builder;

        /// <summary>
        /// Handlers are combined without a lock: the field is read, a combined delegate is built,
        /// and CompareExchange stores it only if the field is still unchanged; otherwise the loop
        /// retries with the newer value. Remove works the same way.
        /// </summary>
        public event PageDelegate PageChanged {
            add {
                PageDelegate d;
                PageDelegate f = _pageChanged;

                do {
                    d = f;
                    PageDelegate g = (PageDelegate) Delegate.Combine(d, value);
                    f = Interlocked.CompareExchange(ref _pageChanged, g, d);
                } while (f != d);
            }
            remove {
                PageDelegate d;
                PageDelegate f = _pageChanged;

                do {
                    d = f;
                    PageDelegate g = (PageDelegate) Delegate.Remove(d, value);
                    f = Interlocked.CompareExchange(ref _pageChanged, g, d);
                } while (f != d);
            }
        }


        /// <summary>
        /// Same retry pattern as PageChanged. The event is raised after data binding and after each
        /// Update.
        /// </summary>
        public event EventHandler DataUpdate {
            add {
                EventHandler d;
                EventHandler f = _dataUpdate;

                do {
                    d = f;
                    EventHandler g = (EventHandler) Delegate.Combine(d, value);
                    f = Interlocked.CompareExchange(ref _dataUpdate, g, d);
                } while (f != d);
            }
            remove {
                EventHandler d;
                EventHandler f = _dataUpdate;

                do {
                    d = f;
                    EventHandler g = (EventHandler) Delegate.Remove(d, value);
                    f = Interlocked.CompareExchange(ref _dataUpdate, g, d);
                } while (f != d);
            }
        }

        private PageDelegate _pageChanged;
        private EventHandler _dataUpdate;

        /// <summary>
        /// Binds the parent.
        /// </summary>
        private void BindParent() {
            // Makes sure a builder exists, then takes the current page's slice. For page 3 at size
            // 5 it asks the adapter for rows 11 to 15. The "as" cast leaves the field null if the
            // adapter returns anything other than a List<string>.
            if (_builder == null) {
                CreateBuilder();
            }

            if (_builder != null) {
                _pagedDataSource =
                    _builder.Adapter.GetPagedData(StartRow, PageSize*CurrentPageIndex) as List<string>;
            }
        }

        /// <summary>
        /// The current page's urls, filled by BindParent and read by GetGalleryControl.
        /// </summary>
        private List<string> _pagedDataSource = new List<string>();

        private void CreateBuilder() {
            // Looks up the builder by the data source's runtime type in the registry filled in the
            // constructor, then points it at the current list.
            _builder = Adapters[InternalDataSource.GetType()];

            _builder.Source = InternalDataSource;
        }

         private List<string> _dataSource=new List<string>();

        /// <summary>
        /// Handles the DataBinding event of this control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ImageZoom_DataBinding(object sender, EventArgs e) {
            // A new builder is made directly with the current list. Pager visibility and the page
            // slice are refreshed before DataUpdate fires, so handlers see the updated state.
            _builder = new ListAdapterBuilder {Source = InternalDataSource};

            ApplyDataSensitivityRules();
            BindParent();
            RaiseEvent(_dataUpdate, this);
        }

        /// <summary>
        /// Builds the pager template and looks up its parts by fixed ids. Nothing happens in single
        /// mode.
        /// </summary>
        private void InstantiateTemplate() {
            if (!MultiMode) return;

            _container = new LayoutContainer();

            Layout.InstantiateIn(_container);

            // The drop-downs are found by this control's ID plus a suffix, so a template must use
            // those ids. Either may be missing; later code checks for null.
            _imageSizeSelector =
                (OboutDropDownList) _container.FindControl(string.Format("{0}_ImageSizeSelector", ID));
            _pageSizeSelector =
                (OboutDropDownList) _container.FindControl(string.Format("{0}_PageSizeSelector", ID));

            if (SizeSelectorStyle != string.Empty) {
                if (_pageSizeSelector != null) {
                    _pageSizeSelector.FolderStyle = SizeSelectorStyle;
                }
                if (_imageSizeSelector != null) {
                    _imageSizeSelector.FolderStyle = SizeSelectorStyle;
                }
            }

            // With paging off the buttons and panels are never looked up and stay null, which is
            // why ApplyDataSensitivityRules checks FirstButton first.
            if (!AllowPaging) {
                return;
            }
            PagerContainer = (Panel) _container.FindControl("pageCBCP");
            _pageDataPanel = (Panel) _container.FindControl("PageData");

            _first = (LinkButton) _container.FindControl("First");
            _previous = (LinkButton) _container.FindControl("Previous");
            _next = (LinkButton) _container.FindControl("Next");
            _last = (LinkButton) _container.FindControl("Last");
            _pageNumPanel = (Panel) _container.FindControl("Pager");

            // With paging on, the template must contain the four buttons First, Previous, Next and
            // Last. Without callbacks they raise server click events, and the drop-downs post
            // back.
            if (!CallbackMode) {
                _first.Click += First_Click;
                _last.Click += Last_Click;
                _next.Click += Next_Click;
                _previous.Click += Previous_Click;
                if (AllowPageSizeSelection && _pageSizeSelector != null) {
                    _pageSizeSelector.SelectedIndexChanged += PageSizeSelectorSelectedIndexChanged;
                }
                if (AllowImageSizeSelection && _imageSizeSelector != null) {
                    _imageSizeSelector.SelectedIndexChanged += ImageSizeSelectorSelectedIndexChanged;
                }
            } else {
                // In callback mode a page-wide function named after the ClientID issues the
                // callback. The buttons link to client paging functions, and the drop-downs have
                // postback turned off.
                StringBuilder formScript = new StringBuilder();
                formScript.Append("var " + ClientID + "_izOnNPPage");
                string callbackRef = Page.ClientScript.GetCallbackEventReference(this, "arg",
                                                                                 ClientID + ".IZOnPaged",
                                                                                 "context", "OboutIZ_CallbackError", true);

                formScript.Append(" = function(arg,context){ " + callbackRef + "};");

                Page.ClientScript.RegisterStartupScript(typeof (ImageZoom), ClientID + ".izOnNPPage",
                                                        formScript.ToString(), true);

                _first.Attributes.Add("href", string.Format("javascript:{0}.FirstPage()", ClientID));
                _last.Attributes.Add("href", string.Format("javascript:{0}.LastPage()", ClientID));
                _next.Attributes.Add("href", string.Format("javascript:{0}.NextPage()", ClientID));
                _previous.Attributes.Add("href", string.Format("javascript:{0}.PrevPage()", ClientID));

                // The drop-downs' client handlers pass the selected option's text to the client
                // object, which then issues the callback as a "PageSize" or "ImageSize" command.
                if (AllowPageSizeSelection && _pageSizeSelector != null) {
                    StringBuilder str = new StringBuilder();
                    str.Append("function(s,e){").Append(ClientID).Append(".onPSC(s.options[e].text)}");
                    _pageSizeSelector.ClientSideEvents.OnSelectedIndexChanged =
                        string.Format("{0}.pageSizeChanged={1}", ClientID, str.ToString());
                    _pageSizeSelector.AutoPostBack = false;
                }

                if (AllowImageSizeSelection && _imageSizeSelector != null) {
                    StringBuilder str = new StringBuilder();
                    str.Append("function(s,e){").Append(ClientID).Append(".onImgSC(s.options[e].text)}");
                    _imageSizeSelector.AutoPostBack = false;
                    _imageSizeSelector.ClientSideEvents.OnSelectedIndexChanged =
                        string.Format("{0}.imageSizeChanged={1}", ClientID, str.ToString());
                }
            }
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        public void Update() {
            // Return if only the Control's C# code is being used.
            if (!HasParentControlCalledDataBinding) return;

            // The order matters: the page slice must be refreshed before the children are rebuilt
            // from it, and DataUpdate fires only after the rebuild.
            BindParent();
            // Recreate Controls
            CreateChildControls();
            //Raise a bound update event
            RaiseEvent(_dataUpdate, this);
        }

        /// <summary>
        /// Serializes the data source.
        /// </summary>
        /// <param name="enumerableDataSource">The enumerable data source.</param>
        private void SerializeDataSource(IEnumerable enumerableDataSource) {
            // Convert the IEnumerable datasource to a dataset, and then to a byte array to
            // store in the viewstate

            // Assign the datasource to a DataView Object.
            DataView dataView = enumerableDataSource as DataView;

            // Convert the dataview to a dataset
            DataSet dataSet = ConvertDataViewToDataSet(dataView);

            // Compress it to a byte array
            byte[] dataStreamObject = CompressDataSet(dataSet);

            // Assign it to the viewstate
            if (dataStreamObject != null) {
                // The data is stored as base64 text of deflated XML. In callback mode it goes into
                // a private field instead of view state.
                if (!CallbackMode)
                    ViewState["DataSource"] =
                        Convert.ToBase64String(dataStreamObject);
                else {
                    _viewState = Convert.ToBase64String(dataStreamObject);
                }
            }
        }

        /// <summary>
        /// Deserializes the data source.
        /// </summary>
        /// <returns></returns>
        private IEnumerable DeserializeDataSource() {
            // Convert the stored viewstate to a dataview datasource

            // Create the DataView Object to Store the Retrieved DataStream
            DataView dataView = new DataView();

            // Retrieve the DataStream from the Viewstate.
            string dataStreamObject = "";

            // The source mirrors SerializeDataSource: view state normally, the private field only
            // during a callback. With nothing found the string stays empty and an empty DataView
            // is returned.
            if (!CallbackMode) {
                dataStreamObject = ViewState["DataSource"].ToString();
            } else {
                if (IsCallback && _viewState != null)
                    dataStreamObject = _viewState;
            }

            // The stored text is decoded from base64, inflated, and read back as a DataSet; the
            // view of its first table is returned.
            if (dataStreamObject != string.Empty) {
                // Convert it to a byte array
                byte[] dataArray = Convert.FromBase64String(dataStreamObject);

                // Decompress it to a Dataset
                DataSet dataSet = DecompressDataSet(dataArray);

                // Convert it to a dataview
                dataView = dataSet.Tables[0].DefaultView;
            }
            // Return the DataView
            return dataView;
        }

        /// <summary>
        /// Compresses the data set.
        /// </summary>
        /// <param name="ds">The ds.</param>
        /// <returns></returns>
        private static byte[] CompressDataSet(DataSet ds) {
            // Writes the DataSet as XML together with its schema and deflates it. A null DataSet
            // gives null.
            byte[] data = null;
            if (ds != null) {
                // Serialize our DataSet together with its schema as XML
                MemoryStream memDs = new MemoryStream();

                // The schema is written with the data, so ReadXml with ReadSchema can restore the
                // column types on the way back.
                ds.WriteXml(memDs, XmlWriteMode.WriteSchema);

                // Now convert the memory stream object into a byte[]
                byte[] temp = memDs.ToArray();

                // Create an output memory stream for our compress stream
                MemoryStream memStreamOut = new MemoryStream();

                // Create our compression stream
                DeflateStream stream = new DeflateStream(memStreamOut, CompressionMode.Compress);

                // Write the compressed byte[] out to our compression memory stream
                stream.Write(temp, 0, temp.Length);
                // Flush alone does not complete deflate output; the Close that follows writes the
                // final block, which is why the bytes are taken from the memory stream only after
                // it.
                stream.Flush();

                // Close and dispose of our compression stream
                stream.Close();

                // Return the byte[] for viewstate storage
                data = memStreamOut.ToArray();
                stream.Dispose();
            }
            return data;
        }

        /// <summary>
        /// Decompresses the data set.
        /// </summary>
        /// <param name="bytDs">The byt ds.</param>
        /// <returns></returns>
        private DataSet DecompressDataSet(byte[] bytDs) {
            // Inflates the bytes into a buffer, then reads the XML with its schema into a new
            // DataSet.
            DataSet ds = new DataSet();

            // Read in our serialized compressed DataSet
            MemoryStream memStreamIn = new MemoryStream(bytDs);
            memStreamIn.Seek(0, SeekOrigin.Begin);

            // Read the DataSet back through a decompressing stream
            using (DeflateStream stream = new DeflateStream(memStreamIn, CompressionMode.Decompress, true)) {
                // The whole inflated output is read before parsing, so ReadXml works on a complete
                // in-memory copy.
                byte[] buffer = ReadFullStream(stream);
                stream.Flush();
                stream.Close();

                MemoryStream outputStream = new MemoryStream(buffer);
                outputStream.Seek(0, SeekOrigin.Begin);

                ds.ReadXml(outputStream, XmlReadMode.ReadSchema);
            }

            // return the resulting DataSet
            return ds;
        }

        /// <summary>
        /// Reads the full stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        private byte[] ReadFullStream(Stream stream) {
            // Reads in 4 KB chunks until Read returns 0, collecting everything in a memory stream.
            // An empty stream gives an empty array.
            byte[] buffer = new byte[4096];
            using (MemoryStream tempStream = new MemoryStream()) {
                while (true) {
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read <= 0) return tempStream.ToArray();
                    tempStream.Write(buffer, 0, read);
                }
            }
        }

        /// <summary>
        /// Converts the data view to data set.
        /// </summary>
        /// <param name="dv">The dv.</param>
        /// <returns></returns>
        private DataSet ConvertDataViewToDataSet(DataView dv) {
            // Copies the view's rows in view order into a clone of its table's schema, so the
            // view's sort and filter carry over. A null view, or one without a table, gives a
            // DataSet with one empty table, so Tables[0] always exists.
            DataSet dataSet = new DataSet();
            DataTable data;

            if (dv != null && dv.Table != null) {
                data = dv.Table.Clone();
                foreach (DataRowView vRow in dv) {
                    data.ImportRow(vRow.Row);
                }
            } else {
                data = new DataTable();
            }

            dataSet.Tables.Add(data);
            return dataSet;
        }

        /// <summary>
        /// Walks up the page's base types and returns true when one of them has the full name
        /// "DrameTec.oboutAJAXPage". Each step up creates an instance of the current type, and any
        /// failure there ends the search with false.
        /// </summary>
        bool CheckAjaxPageInheritance() {
            Type page = Page.GetType().BaseType;
            while (page != null) {
                if (page.ToString() == "DrameTec.oboutAJAXPage")
                    return true;
                try {
                    page = Activator.CreateInstance(page).GetType().BaseType;
                } catch (Exception) {
                    return false;
                }
            }
            return false;
        }

        #endregion

        #region Registration of css and script files

        /// <summary>
        /// Produces client script that declares an array of the entry client ids under the name
        /// ClientID + "_ImageZoomEntries". For ClientID "g1" and ids a and b the result is "var
        /// g1_ImageZoomEntries=['a','b'];". With no entries the array is empty.
        /// </summary>
        private string RegisterScript() {
            string objects = "";
            foreach (string clientId in _entryClientIds) {
                objects += string.Format("'{0}',", clientId);
            }
            objects = objects.TrimEnd(',');
            #region update script

            string scriptValue = "[{objects}];";
            StringBuilder script = new StringBuilder();

            string refClientId = ClientID + "_ImageZoomEntries";

            // Only when the shared GridPageIndex is "1" is a destruct call for an existing array
            // object put in front of the declaration.
            if (GridPageIndex == "1") {
                script.Append(
                    " if(typeof(" + refClientId + ")!='undefined'){if(typeof(" + refClientId +
                    ".destruct)=='function'){" +
                    refClientId + ".destruct();}}");
            }

            string value = scriptValue.Replace("{objects}", objects);

            script.Append("var " + refClientId + "=").Append(value);

            #endregion

            return script.ToString();
        }

        private string RegisterCallbackScript() {
            StringBuilder scriptBuilder = new StringBuilder();

            // For ClientID "g1" this gives "var g1 = new IzCallBack('g1');", the client object
            // that the paging hrefs call.
            scriptBuilder.Append("var ").Append(ClientID).Append(" = new IzCallBack('").Append(ClientID).Append(
                "');");

            return scriptBuilder.ToString();
        }

        private string RegisterCss() {
            #region Check style folder

            // The style name is the last segment of the folder. For example, "/styles/dark" gives
            // "dark", and the link points to "/styles/dark/dark.css". Without a folder the name is
            // "simple" and the embedded stylesheet is used.
            if (StyleFolder != string.Empty) {
                string[] folderParts = StyleFolder.Split('/');
                _style = folderParts[folderParts.Length - 1];
            } else {
                _style = "simple";
            }

            #endregion

            string css;


            // For the embedded stylesheet, every ".css" in the resource url is removed before the
            // url is put into the link tag.
            if (StyleFolder == string.Empty) {
                css = string.Format("<link href=\"{0}\" rel=\"stylesheet\" type=\"text/css\" />",
                                    Page.ClientScript.GetWebResourceUrl(GetType(),
                                                                        "DrameTec.ImageZoom.Resources.style.simple.min.css").
                                        Replace(".css", ""));
            } else {
                css = string.Format("<link href=\"{0}.css\" rel=\"stylesheet\" type=\"text/css\" />",
                                    StyleFolder + "/" + _style);
            }
            return css;
        }

        /// <summary>
        /// Same url choice as RegisterCss, but returns the bare url for the async-postback script
        /// that appends a link element.
        /// </summary>
        private string GetRegisterCss() {
            #region Check style folder

            if (StyleFolder != string.Empty) {
                string[] folderParts = StyleFolder.Split('/');
                _style = folderParts[folderParts.Length - 1];
            } else {
                _style = "simple";
            }

            #endregion

            string css;
            if (StyleFolder == string.Empty) {
                css = Page.ClientScript.GetWebResourceUrl(GetType(),
                                                          "DrameTec.ImageZoom.Resources.style.simple.min.css").Replace
                    (".css", "");
            } else {
                css = StyleFolder + "/" + _style + ".css";
            }

            return css;
        }

        private string _style;

        private string RegisterScriptLib() {
            // The script loads the library only if the global _libImageZoom is undefined and then
            // sets it, so repeated blocks on one page load it once.
            string writeScript =
                "<script type='text/javascript'>if(typeof _libImageZoom=='undefined'){document.write(unescape(\"%3Cscript type='text/javascript' src='{src}'%3E %3C/script%3E\"));_libImageZoom=1;}</script>";

            string sourceUrl = Page.ClientScript.GetWebResourceUrl(GetType(),
                                                                   "DrameTec.ImageZoom.Resources.javascript.imagezoom.min.js");

            string script = writeScript.Replace("{src}", sourceUrl);

            return script;
        }

        #endregion

        #region ViewState interface

        protected override object SaveViewState() {
            return base.SaveViewState();
        }

        protected override void LoadViewState(object savedState) {
            base.LoadViewState(savedState);
        }

        #endregion
        #region ControlState interface

        protected override object SaveControlState() {
            return base.SaveControlState();
        }

        protected override void LoadControlState(object savedState) {
            base.LoadControlState(savedState);
        }

        #endregion
        protected override void OnInit(EventArgs e) {
            #region register script for script file

            // Tries to add the script tags to the page head once, using the literal's id
            // "izScript" as the marker. If there is no head or adding fails, the scripts are
            // registered through the script manager helper instead.
            HtmlHead head = Page.Header;
            bool isIncluded = false;

            Literal lit = new Literal();
            lit.ID = "izScript";
            lit.Text = string.Format("<script src=\"{0}\" type=\"text/javascript\" ></script>",
                                     Page.ClientScript.GetWebResourceUrl(typeof (ImageZoom),
                                                                         "DrameTec.ImageZoom.Resources.javascript.imagezoom.min.js"));
            if (CallbackMode) {
                lit.Text += string.Format("<script src=\"{0}\" type=\"text/javascript\" ></script>",
                                          Page.ClientScript.GetWebResourceUrl(typeof (ImageZoom),
                                                                              "DrameTec.ImageZoom.Resources.javascript.IzCallBack.min.js"));
               
            }
            // The FindControl check keeps a second control on the same page from adding the same
            // tags again.
            if (head != null && head.FindControl("izScript") == null) {
                try {
                    head.Controls.Add(lit);
                    isIncluded = true;
                } catch {
                }
            }

            // The helper is created here; OnPreRender and Render use it, so both depend on OnInit
            // having run.
            _izScriptManager = new ScriptManagerHelper(this);
            if (!isIncluded) {
                _izScriptManager.RegisterClientScriptInclude("oboutIZIncl_0",
                                                             Page.ClientScript.GetWebResourceUrl(typeof (ImageZoom),
                                                                                                 "DrameTec.ImageZoom.Resources.javascript.imagezoom.min.js"));
                if (CallbackMode) {
                    _izScriptManager.RegisterClientScriptInclude("oboutIZIncl_1",
                                                                 Page.ClientScript.GetWebResourceUrl(typeof (ImageZoom),
                                                                                                     "DrameTec.ImageZoom.Resources.javascript.IzCallBack.min.js"));
                }
            }

            // Control state is registered here. The save and load overrides for it only pass
            // through to the base class.
            Page.RegisterRequiresControlState(this);

            // The data binding handler is attached only when the list already has items at this
            // point, as in folder mode, where the ImageUrl setter has already read the files from
            // disk.
            if (InternalDataSource.Count > 0) {
                DataBinding += ImageZoom_DataBinding;
            }
            #endregion

            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e) {
            #region _izScriptManager to register css

            if (StyleFolder != string.Empty) {
                string[] folderParts = StyleFolder.Split('/');
                _style = folderParts[folderParts.Length - 1];
            } else {
                _style = "simple";
            }

            // The outer div gets a class named after the style, such as "simple_oizg" when no
            // style folder is set.
            CssClass = _style + "_oizg";
            // During an async postback a link tag in the markup would not reach the head, so a
            // script appends the link element instead. Otherwise the link tag is registered as a
            // startup block.
            if (_izScriptManager.IsInAsyncPostBack) {
                string css = GetRegisterCss();
                _izScriptManager.RegisterClientScriptBlock(this, "oboutIZCss_1_",
                                                           "(function(){var head = document.getElementsByTagName('HEAD')[0];if (head) {var linkElement = document.createElement('link');linkElement.type = 'text/css';linkElement.rel = 'stylesheet';linkElement.href = '" +
                                                           css + "';head.appendChild(linkElement);}})();", true);
            } else {
                _izScriptManager.RegisterStartupScript("oboutIZCss_" + ClientID, RegisterCss(), false);
            }
            #endregion

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer) {
            #region _izScriptManager to register css
            // The style and CSS class are computed again here, in the same way as in OnPreRender.
            if (StyleFolder != string.Empty) {
                string[] folderParts = StyleFolder.Split('/');
                _style = folderParts[folderParts.Length - 1];
            } else {
                _style = "simple";
            }
            CssClass = _style + "_oizg";
            #endregion

            #region register script
            // Inside a callback grid, the id script is written into a hidden div, because startup
            // scripts are not run there.
            bool isInsideGrid = ScriptManagerHelper.IsInsideGridWithCallback(this);

            // The children are built here if no earlier step did, so _entryClientIds is filled
            // before RegisterScript reads it.
            if (!ChildControlsCreated) {
                CreateControlHierarchy(false);
            }

            // Inside a callback grid, the id array script is rendered into a hidden div with the
            // class "ob_iCallbackScript".
            if (isInsideGrid) {
                HtmlGenericControl script = new HtmlGenericControl("div");
                script.Attributes.Add("class", "ob_iCallbackScript");
                script.Attributes.Add("style", "display:none");
                script.InnerHtml = RegisterScript();
                script.RenderControl(writer);
                script.Dispose();
            }
            else if (!CheckAjaxPageInheritance())
            {
                // On an ordinary page the id array, and in callback mode the IzCallBack object,
                // are registered as startup scripts keyed by UniqueID, so each control registers
                // its own.
                _izScriptManager.RegisterStartupScript("ob_iz_" + UniqueID, RegisterScript(), true);

                if (CallbackMode) {
                    _izScriptManager.RegisterStartupScript("ob_iz_cb" + UniqueID, RegisterCallbackScript(), true);
                }
            } else {
                // When the page derives from the AJAX page type, the script is written inline into
                // the control's own markup.
                writer.Write("<script type=\"text/javascript\">" + RegisterScript() + "</script>");
            }
            #endregion

            // Pager visibility and the page label are refreshed just before the base class renders
            // them, so they reflect page changes made during event handling.
            ApplyDataSensitivityRules();

            base.Render(writer);
        }

        /// <summary>
        /// Adds the HTML attributes and styles that need to be rendered to the specified <see cref="T:System.Web.UI.HtmlTextWriter"></see> instance. This method is used primarily by control developers.
        /// </summary>
        /// <param name="writer">A <see cref="T:System.Web.UI.HtmlTextWriter"></see> that represents the output stream to render HTML content on the client.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer) {
            // The control's Style is written as an explicit style attribute before the base
            // attributes.
            writer.AddAttribute(HtmlTextWriterAttribute.Style, Style.ToString());

            base.AddAttributesToRender(writer);
        }

        public string GetCallbackResult() {
            // Renders the current page's gallery and pager into strings for the client.
            // RaiseCallbackEvent has already applied the requested page.
            ApplyDataSensitivityRules();

            StringBuilder result = new StringBuilder();
            StringWriter writer = new StringWriter(result);
            HtmlTextWriter grid = new HtmlTextWriter(writer);
            GetGalleryControl().RenderControl(grid);

            StringBuilder pageResult = new StringBuilder();
            StringWriter pageWriter = new StringWriter(pageResult);
            HtmlTextWriter pager = new HtmlTextWriter(pageWriter);
            // PagerContainer comes from the template's "pageCBCP" panel and is only set when
            // paging is allowed, so the callback payload assumes paging.
            PagerContainer.RenderControl(pager);

            // The payload has seven fields joined by "||": client id, gallery html, pager html,
            // entry scripts, id array script, current page and total pages. For example,
            // "g1||<ul>..||<div>..||..||var g1_ImageZoomEntries=[..];||2||5".
            return ClientID + "||" + result.ToString() + "||" + pageResult.ToString() + "||" + EntryScripts + "||" +
                   RegisterScript() + "||" + CurrentPageIndex + "||" + TotalPagesToShow;
        }

        public void RaiseCallbackEvent(string eventArgument) {
            // The argument is comma-separated, with the command first. For "page" and for
            // "NextPage" or "PrevPage" it is page, size "WxH" and page size, with NextPage adding
            // the total pages. For example, "page,3,100X100,5" shows page 3 with 100 by 100
            // thumbnails and five per page.
            string[] args = eventArgument.Split(',');

            // Setting this makes GetGalleryControl prefix entry ids by hand, and makes
            // DeserializeDataSource read the private field.
            IsCallback = true;

            EntryScripts = new StringBuilder();

            if (args[0] == "page") {
                CurrentPageIndex = int.Parse(args[1]);

                // PageChanged fires before the thumbnail size and page size from the argument are
                // applied, so handlers see the new page but the old sizes.
                RaiseEvent(_pageChanged, this, new PageChangedEventArgs(CurrentPageIndex, PagedEventInvoker.Pager));

                string[] imgSz = args[2].Split('X');

                ThumbnailWidth = Convert.ToInt32(imgSz[0]);
                ThumbnailHeight = Convert.ToInt32(imgSz[1]);


                PageSize = int.Parse(args[3]);


                Update();
            } else if (args[0] == "NextPage") {
                // Moves forward from the client's page only while it is below the total sent as
                // the fifth field; "NextPage,5,100X100,5,5" stays on page 5.
                CurrentPageIndex = int.Parse(args[1]);


                if (CurrentPageIndex < int.Parse(args[4])) {
                    CurrentPageIndex = CurrentPageIndex + 1;
                }

                RaiseEvent(_pageChanged, this, new PageChangedEventArgs(CurrentPageIndex, PagedEventInvoker.Next));

                string[] imgSz = args[2].Split('X');

                ThumbnailWidth = Convert.ToInt32(imgSz[0]);
                ThumbnailHeight = Convert.ToInt32(imgSz[1]);


                PageSize = int.Parse(args[3]);

                Update();
            } else if (args[0] == "LastPage") {
                // LastPage sends size and page size first, then the target page. For example,
                // "LastPage,100X100,5,7" shows page 7.
                CurrentPageIndex = int.Parse(args[3]);


                RaiseEvent(_pageChanged, this, new PageChangedEventArgs(CurrentPageIndex, PagedEventInvoker.Last));
                string[] imgSz = args[1].Split('X');

                ThumbnailWidth = Convert.ToInt32(imgSz[0]);
                ThumbnailHeight = Convert.ToInt32(imgSz[1]);


                PageSize = int.Parse(args[2]);

                Update();
            } else if (args[0] == "FirstPage") {
                // FirstPage ignores the client's page and sends only the size and the page size.
                CurrentPageIndex = 1;
                RaiseEvent(_pageChanged, this, new PageChangedEventArgs(CurrentPageIndex, PagedEventInvoker.First));

                string[] imgSz = args[1].Split('X');

                ThumbnailWidth = Convert.ToInt32(imgSz[0]);
                ThumbnailHeight = Convert.ToInt32(imgSz[1]);


                PageSize = int.Parse(args[2]);
                Update();
            } else if (args[0] == "PrevPage") {
                // Moves back from the client's page and stops at 1, so "PrevPage,1,100X100,5"
                // stays on page 1.
                CurrentPageIndex = int.Parse(args[1]);


                if (CurrentPageIndex > 1) {
                    CurrentPageIndex = CurrentPageIndex - 1;
                }

                RaiseEvent(_pageChanged, this, new PageChangedEventArgs(CurrentPageIndex, PagedEventInvoker.Previous));

                string[] imgSz = args[2].Split('X');

                ThumbnailWidth = Convert.ToInt32(imgSz[0]);
                ThumbnailHeight = Convert.ToInt32(imgSz[1]);


                PageSize = int.Parse(args[3]);

                Update();
            } else if (args[0] == "PageSize") {
                // A new page size starts over at page 1, since the old page number may not exist
                // at the new size. No PageChanged event is raised here.
                CurrentPageIndex = 1;


                string[] imgSz = args[2].Split('X');

                ThumbnailWidth = Convert.ToInt32(imgSz[0]);
                ThumbnailHeight = Convert.ToInt32(imgSz[1]);

                PageSize = int.Parse(args[1]);

                Update();
            } else if (args[0] == "ImageSize") {
                // Changing only the thumbnail size keeps the current page.
                string[] imgSz = args[1].Split('X');

                ThumbnailWidth = Convert.ToInt32(imgSz[0]);
                ThumbnailHeight = Convert.ToInt32(imgSz[1]);

                PageSize = int.Parse(args[2]);

                Update();
            }
        }

        /// <summary>
        /// When implemented by a class, processes postback data for an ASP.NET server control.
        /// </summary>
        /// <param name="postDataKey">The key identifier for the control.</param>
        /// <param name="postCollection">The collection of all incoming name values.</param>
        /// <returns>
        /// true if the server control's state changes as a result of the postback; otherwise, false.
        /// </returns>
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
            // Always reports that no state changed, so RaisePostDataChangedEvent is never called
            // for this control.
            return false;
        }

        /// <summary>
        /// When implemented by a class, signals the server control to notify the ASP.NET application that the state of the control has changed.
        /// </summary>
        public void RaisePostDataChangedEvent() {
        }

        private string ResolveServerSide(string imagePath) {
            string url = imagePath;

            // The test needs the extension after position 0, so a url that starts with ".aspx" is
            // left alone.
            if (url.IndexOf(".aspx", StringComparison.OrdinalIgnoreCase) > 0 ||
                url.IndexOf(".php", StringComparison.OrdinalIgnoreCase) > 0 ||
                url.IndexOf(".ashx", StringComparison.OrdinalIgnoreCase) > 0) {
                if (!url.StartsWith("http://") && !url.StartsWith("https://")) {
                    if (url.IndexOf("~") == 0)
                        url = ResolveUrl(url);

                    HttpRequest request = HttpContext.Current.Request;
                    var securePage = request.ServerVariables["HTTPS"] == "on";
                    // The scheme comes from SERVER_PROTOCOL, such as "HTTP/1.1" giving "http",
                    // plus "s" when HTTPS is "on".
                    var protocol = request.ServerVariables["SERVER_PROTOCOL"].Split('/')[0].ToLower() +
                                   (securePage ? "s" : "");
                    var port = ":" + request.ServerVariables["SERVER_PORT"];
                    if (port == ":80" || port == ":443")
                        port = "";
                    var baseUrl = protocol + "://" + request.ServerVariables["SERVER_NAME"] + port;

                    if (!url.StartsWith("/"))
                        url = "/" + url;

                    url = baseUrl + url;
                }
            }

            return url;
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the control ImageSizeSelector.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ImageSizeSelectorSelectedIndexChanged(object sender, EventArgs e) {
            // The value is split as "WxH", so "150X120" sets width 150 and height 120, and the
            // gallery is rebuilt with the new size.
            string selectedValue = ((OboutDropDownList) sender).SelectedValue;

            string[] imgSz = selectedValue.Split('X');

            ThumbnailWidth = Convert.ToInt32(imgSz[0]);
            ThumbnailHeight = Convert.ToInt32(imgSz[1]);

            Update();
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the control PageSizeSelector.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void PageSizeSelectorSelectedIndexChanged(object sender, EventArgs e) {
            // A new page size starts over at page 1 before the rebuild.
            CurrentPageIndex = 1;

            PageSize = Convert.ToInt32(((OboutDropDownList) sender).SelectedValue);

            Update();
        }

        /// <summary>
        /// Handles the Click event of the Pagers control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Pager_Click(object sender, EventArgs e) {
            // The clicked button's ID is the page number that GeneratePagers gave it.
            LinkButton pgButton = (LinkButton) sender;
            CurrentPageIndex = int.Parse(pgButton.ID);

            RaiseEvent(_pageChanged, this, new PageChangedEventArgs(CurrentPageIndex, PagedEventInvoker.Pager));

            Update();
        }

        /// <summary>
        /// Handles the Click event of the Next control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Next_Click(object sender, EventArgs e) {
            // Next stops at the last page, so a click there only raises the event and rebuilds.
            if (CurrentPageIndex < TotalPagesToShow)
                CurrentPageIndex = CurrentPageIndex + 1;

            RaiseEvent(_pageChanged, this, new PageChangedEventArgs(CurrentPageIndex, PagedEventInvoker.Next));

            Update();
        }

        /// <summary>
        /// Handles the Click event of the Previous control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Previous_Click(object sender, EventArgs e) {
            // Previous stops at page 1.
            if (CurrentPageIndex > 1)
                CurrentPageIndex = CurrentPageIndex - 1;

            RaiseEvent(_pageChanged, this, new PageChangedEventArgs(CurrentPageIndex, PagedEventInvoker.Previous));

            Update();
        }

        /// <summary>
        /// Handles the Click event of the First control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void First_Click(object sender, EventArgs e) {
            CurrentPageIndex = 1;

            RaiseEvent(_pageChanged, this, new PageChangedEventArgs(CurrentPageIndex, PagedEventInvoker.First));

            Update();
        }

        /// <summary>
        /// Handles the Click event of the Last control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Last_Click(object sender, EventArgs e) {
            // Jumps to the last page. With no items that value is 0, outside the one-based range.
            CurrentPageIndex = TotalPagesToShow;

            RaiseEvent(_pageChanged, this, new PageChangedEventArgs(CurrentPageIndex, PagedEventInvoker.Last));

            Update();
        }

        /// <summary>
        /// Holds the url as normalised by the ImageUrl setter; empty means no url.
        /// </summary>
        private string _imageUrl = string.Empty;

        #region variables for paging panels

        private LinkButton _first;
        private LinkButton _last;
        private LinkButton _next;
        private LinkButton _previous;

        private OboutDropDownList _pageSizeSelector;
        private OboutDropDownList _imageSizeSelector;

        /// <summary>
        /// Both selectors are shown unless switched off. These flags are not kept in view state, so
        /// they must be set on every request.
        /// </summary>
        private bool _isPageSizeSelectorVisible = true;
        private bool _isImageSizeSelectorVisible = true;
        private bool _allowPaging;

        #endregion

        #region Paging Template Support

        private ITemplate _layout;
        private LayoutContainer _container;
        /// <summary>
        /// Holds the serialized data source in callback mode, where SerializeDataSource writes it
        /// instead of view state.
        /// </summary>
        private string _viewState;

        #endregion

        /// <summary>
        /// Created in OnInit and used for the CSS and script registration in OnPreRender and
        /// Render.
        /// </summary>
        internal ScriptManagerHelper _izScriptManager;
    }
}
