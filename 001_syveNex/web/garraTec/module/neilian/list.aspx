<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.neilian.list" %>
<!DOCTYPE html>
<html>
<head><title>neilian/list.aspx</title></head>
<body>

</body>
</html>
