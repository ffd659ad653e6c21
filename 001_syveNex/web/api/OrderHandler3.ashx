<%@ WebHandler Language="C#" Class="syveNex.api.OrderHandler3" %>
