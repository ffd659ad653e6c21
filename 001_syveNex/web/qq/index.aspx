<%@ Page Language="C#" AutoEventWireup="true" Inherits="syveNex.qq.index" %>
<!DOCTYPE html>
<html>
<head><title>chat</title></head>
<body>
<iframe id="Iframe1" runat="server" width="100%" height="600" frameborder="0"></iframe>
</body>
</html>
