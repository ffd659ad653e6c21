<%@ Page Language="C#" AutoEventWireup="true" Inherits="syveNex.api.plugin" %>
<form id="form1" runat="server"></form>
