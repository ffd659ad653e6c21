<%@ WebHandler Language="C#" Class="syveNex.api.admin" %>
