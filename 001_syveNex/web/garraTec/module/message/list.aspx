<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.message.list" %>
<!DOCTYPE html>
<html>
<head><title>message/list.aspx</title></head>
<body>

</body>
</html>
