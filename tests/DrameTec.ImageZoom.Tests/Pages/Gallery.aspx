<%@ Page Language="C#" %>
<script runat="server">
    protected void Changed(object sender, DrameTec.ImageZoom.PageChangedEventArgs e) {
        Changes.Text += e.PageIndex + " " + e.Invoker;
    }
</script>
<html>
<head runat="server"><title>Gallery</title></head>
<body>
<form runat="server">
    <asp:Label ID="Changes" runat="server" EnableViewState="false" />
    <iz:ImageZoom ID="Paged" runat="server" ImageUrl="~/images" PageSize="5" OnPageChanged="Changed" />
    <iz:ImageZoom ID="Styled" runat="server" ImageUrl="~/images/photo02.png" BigImageUrl="~/images/photo03.png"
                  StyleFolder="~/styles/blue" ThumbnailHeight="90" />
    <iz:ImageZoom ID="Remote" runat="server" ImageUrl="https://images.example/remote.png" RenderingMode="HttpHandler" />
</form>
</body>
</html>
