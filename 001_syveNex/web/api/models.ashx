<%@ WebHandler Language="C#" Class="syveNex.api.models" %>
