<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.model.list" %>
<!DOCTYPE html>
<html>
<head><title>model/list.aspx</title></head>
<body>

</body>
</html>
