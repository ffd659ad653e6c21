<%@ WebHandler Language="C#" Class="syveNex.api.message" %>
