<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.link.listclass" %>
<!DOCTYPE html>
<html>
<head><title>link/listclass.aspx</title></head>
<body>

</body>
</html>
