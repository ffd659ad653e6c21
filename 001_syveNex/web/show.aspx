<%@ Page Language="C#" AutoEventWireup="true" Inherits="ui.page.ArticlePage" %>
