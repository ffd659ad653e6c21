<%@ WebHandler Language="C#" Class="syveNex.api.content" %>
