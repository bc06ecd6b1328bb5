<%@ Page Title="Page Not Found" Language="C#" MasterPageFile="~/SiteBlank.Master" AutoEventWireup="true" CodeBehind="404.aspx.cs" Inherits="CyveNo.Error._404" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Page Not Found</h1>
    <p>The page or record you asked for could not be found.</p>
    <p><a href="<%= ResolveUrl("~/") %>">Go to the dashboard</a></p>
</asp:Content>
