<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.diy.edit" %>
<!DOCTYPE html>
<html>
<head><title>diy/edit.aspx</title></head>
<body>

</body>
</html>
