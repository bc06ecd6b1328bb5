<%@ Page Title="Something Went Wrong" Language="C#" MasterPageFile="~/SiteBlank.Master" AutoEventWireup="true" CodeBehind="500.aspx.cs" Inherits="CyveNo.Error._500" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Something Went Wrong</h1>
    <p>An error occurred while processing your request. Please try again later.</p>
    <p><a href="<%= ResolveUrl("~/") %>">Go to the dashboard</a></p>
</asp:Content>
