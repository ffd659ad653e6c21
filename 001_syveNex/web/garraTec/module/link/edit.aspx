<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.link.edit" %>
<!DOCTYPE html>
<html>
<head><title>link/edit.aspx</title></head>
<body>
<p>EditId: <%= EditId %></p>
</body>
</html>
