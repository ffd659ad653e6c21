<%@ Page Language="C#" AutoEventWireup="true" Inherits="ui.page.list" %>
