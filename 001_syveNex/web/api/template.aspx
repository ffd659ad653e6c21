<%@ Page Language="C#" AutoEventWireup="true" Inherits="syveNex.api.template" %>
