<%@ Page Language="C#" AutoEventWireup="true" Inherits="garraTec.module.model.list_field" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>model/list_field.aspx</title></head>
<body>
<p>model_id: <%= model_id %>, name: <%= HttpUtility.HtmlEncode(name) %></p>
</body>
</html>
