<%@ Page Title="Access Denied" Language="C#" MasterPageFile="~/SiteBlank.Master" AutoEventWireup="true" CodeBehind="403.aspx.cs" Inherits="CyveNo.Error._403" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Access Denied</h1>
    <p>You do not have permission to view this page.</p>
    <p><a href="<%= ResolveUrl("~/") %>">Go to the dashboard</a></p>
</asp:Content>
