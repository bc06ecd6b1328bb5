<%@ Page Title="New Payer" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="New.aspx.cs" Inherits="CyveNo.Registration.Payer.New" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Register a taxpayer</h1>
    <p>Registration is done on the state registration portal; the record comes back here when it is confirmed.</p>
    <p><a href="<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.NewPayerPopUp) %>">Open the registration portal</a></p>
    <p><a href="<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.ViewPayers) %>">Back to list</a></p>
</asp:Content>
