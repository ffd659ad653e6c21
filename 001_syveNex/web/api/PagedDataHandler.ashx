<%@ WebHandler Language="C#" Class="syveNex.api.PagedDataHandler" %>
