<%@ WebHandler Language="C#" Class="OrderHandler2" %>
