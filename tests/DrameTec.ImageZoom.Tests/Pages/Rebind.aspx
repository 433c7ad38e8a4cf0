<%@ Page Language="C#" %>
<%@ Import Namespace="System.Linq" %>
<script runat="server">
    // Binds photos 1 to 3 on the first request, and photos 7 to 9 when Rebind is clicked.
    protected void Page_Load(object sender, EventArgs e) {
        if (!IsPostBack) Bind(1);
    }

    protected void Again(object sender, EventArgs e) {
        Bind(7);
    }

    private void Bind(int first) {
        Bound.DataSource = Enumerable.Range(first, 3).Select(i => new {Url = string.Format("~/images/photo{0:00}.png", i)}).ToList();
        Bound.DataBind();
    }
</script>
<html>
<head runat="server"><title>Rebind</title></head>
<body>
<form runat="server">
    <asp:Button ID="Rebind" runat="server" Text="Rebind" OnClick="Again" />
    <iz:ImageZoom ID="Bound" runat="server" DataUrlField="Url" PageSize="3" />
</form>
</body>
</html>
