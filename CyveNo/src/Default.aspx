<%@ Page Title="Home" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="CyveNo.Default" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <p>Opening the dashboard&hellip;</p>
</asp:Content>
