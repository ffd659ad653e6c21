<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.diy.list" %>
<!DOCTYPE html>
<html>
<head><title>diy/list.aspx</title></head>
<body>

</body>
</html>
