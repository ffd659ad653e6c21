<%@ Page Language="C#" AutoEventWireup="true" Inherits="robots.admin.index" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>robots.txt</title></head>
<body>
<form id="form1" runat="server">
    <asp:TextBox ID="txtContent" runat="server" TextMode="MultiLine" Rows="20" Columns="80" />
    <br />
    <asp:Button ID="btnSubmit" runat="server" Text="Save" OnClick="btnSubmit_Click" />
</form>
</body>
</html>
