<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.link.editclass" %>
<!DOCTYPE html>
<html>
<head><title>link/editclass.aspx</title></head>
<body>

</body>
</html>
