<%@ WebHandler Language="C#" Class="syveNex.api.CompanyOrderHandler" %>
