<%@ Page Title="Service Unavailable" Language="C#" MasterPageFile="~/SiteBlank.Master" AutoEventWireup="true" CodeBehind="Information.aspx.cs" Inherits="CyveNo.Error.Information" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Service Unavailable</h1>
    <p>The application is currently unavailable. Please try again later.</p>
    <p><a href="<%= ResolveUrl("~/") %>">Go to the dashboard</a></p>
</asp:Content>
