<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.model.edit" %>
<!DOCTYPE html>
<html>
<head><title>model/edit.aspx</title></head>
<body>

</body>
</html>
