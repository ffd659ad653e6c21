<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.link.list" %>
<!DOCTYPE html>
<html>
<head><title>link/list.aspx</title></head>
<body>

</body>
</html>
