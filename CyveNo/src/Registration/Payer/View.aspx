<%@ Page Title="Taxpayer" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="View.aspx.cs" Inherits="CyveNo.Registration.Payer.View" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Taxpayer <%= HttpUtility.HtmlEncode(GetItem.PayerName) %></h1>
    <table>
        <tr><th>Reference number</th><td><%= HttpUtility.HtmlEncode(GetItem.TaxPayerReferenceNumber) %></td></tr>
        <tr><th>UTIN</th><td><%= HttpUtility.HtmlEncode(GetUtin) %></td></tr>
        <tr><th>JTB TIN</th><td><%= HttpUtility.HtmlEncode(GetItem.JtbUtin) %></td></tr>
        <tr><th>Phone</th><td><%= HttpUtility.HtmlEncode(GetItem.PhoneNo) %></td></tr>
        <tr><th>E-mail</th><td><%= HttpUtility.HtmlEncode(GetItem.Email) %></td></tr>
        <tr><th>Address</th><td><%= HttpUtility.HtmlEncode(GetItem.PostalAddress) %></td></tr>
        <tr><th>Employer</th><td><%= HttpUtility.HtmlEncode(GetItem.TaxAgentName) %> (<%= HttpUtility.HtmlEncode(GetItem.TaxAgentUtin) %>)</td></tr>
        <tr><th>Status</th><td><%= HttpUtility.HtmlEncode(GetItem.IsActiveStatus) %></td></tr>
    </table>
    <% if (CanRegister && !IsUserProfile) { %>
    <p><asp:Button ID="btnEdit" runat="server" Text="Edit" OnClick="OnBtnEditClick" /></p>
    <% } %>
</asp:Content>
