<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    // The bound gallery's data: a table built here, bound on the first request and kept in view state after.
    protected void Page_Load(object sender, EventArgs e) {
        if (!IsPostBack) {
            DataTable photos = new DataTable();
            photos.Columns.Add("Url");
            photos.Columns.Add("Title");
            for (int i = 1; i <= 12; i++)
                photos.Rows.Add(string.Format("~/images/photo{0:00}.png", i), "Photo number " + i);
            BoundGallery.DataSource = photos;
            BoundGallery.DataBind();
        }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>ImageZoom example</title>
</head>
<body>
<form id="form1" runat="server">
    <h2>A single image</h2>
    <iz:ImageZoom ID="SingleImage" runat="server" ImageUrl="~/images/photo01.png" ThumbnailWidth="160" ThumbnailHeight="120"
                  BigImageWidth="480" BigImageHeight="360"
                  Description="The first photo" WatermarkText="ImageZoom example" />

    <h2>A gallery of the image folder, its thumbnails made by ImageZoomHandler.ashx</h2>
    <iz:ImageZoom ID="FolderGallery" runat="server" ImageUrl="~/images" PageSize="5" Description="ImageZoom"
                  RenderingMode="HttpHandler" ThumbnailWatermark="true" EnableCacheDirectory="true" CacheDirectory="~/cache" />

    <h2>A gallery bound to a DataTable</h2>
    <iz:ImageZoom ID="BoundGallery" runat="server" DataUrlField="Url" DataDescriptionField="Title" PageSize="4"
                  WatermarkText="Bound" />
</form>
</body>
</html>
