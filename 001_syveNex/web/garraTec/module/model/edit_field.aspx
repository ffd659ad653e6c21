<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.model.edit_field" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>model/edit_field.aspx</title></head>
<body>
<p>model_id: <%= model_id %>, id: <%= id %>, name: <%= HttpUtility.HtmlEncode(name) %></p>
</body>
</html>
