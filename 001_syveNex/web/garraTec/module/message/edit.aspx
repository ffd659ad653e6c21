<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.message.edit" %>
<!DOCTYPE html>
<html>
<head><title>message/edit.aspx</title></head>
<body>

</body>
</html>
