<%@ WebHandler Language="C#" Class="syveNex.api.OrderXmlHandler" %>
