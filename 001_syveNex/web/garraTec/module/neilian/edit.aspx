<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.neilian.edit" %>
<!DOCTYPE html>
<html>
<head><title>neilian/edit.aspx</title></head>
<body>
<p>EditId: <%= EditId %></p>
</body>
</html>
