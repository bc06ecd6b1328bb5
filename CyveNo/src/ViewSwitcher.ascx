<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ViewSwitcher.ascx.cs" Inherits="CyveNo.ViewSwitcher" %>
<div id="viewSwitcher">
    <%= HttpUtility.HtmlEncode(CurrentView) %> view | <a href="<%= HttpUtility.HtmlAttributeEncode(SwitchUrl) %>">Switch to <%= HttpUtility.HtmlEncode(AlternateView) %></a>
</div>
