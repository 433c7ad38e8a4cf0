<%@ Page Language="C#" %>
<html>
<head runat="server"><title>Async</title></head>
<body>
<form runat="server">
    <asp:ScriptManager ID="Scripts" runat="server" />
    <asp:UpdatePanel ID="Panel" runat="server">
        <ContentTemplate>
            <iz:ImageZoom ID="Green" runat="server" ImageUrl="~/images" PageSize="5" StyleFolder="styles/green" />
        </ContentTemplate>
    </asp:UpdatePanel>
</form>
</body>
</html>
