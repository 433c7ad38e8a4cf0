<%@ Page Language="C#" %>
<script runat="server">
    // The grid has no rows, so it shows its empty data template, which holds the image.
    protected void Page_Load(object sender, EventArgs e) {
        Photos.DataSource = new string[0];
        Photos.DataBind();
    }
</script>
<html>
<head runat="server"><title>Grid</title></head>
<body>
<form runat="server">
    <asp:GridView ID="Photos" runat="server" EnableSortingAndPagingCallbacks="true">
        <EmptyDataTemplate><iz:ImageZoom ID="Zoom" runat="server" ImageUrl="~/images/photo01.png" /></EmptyDataTemplate>
    </asp:GridView>
</form>
</body>
</html>
