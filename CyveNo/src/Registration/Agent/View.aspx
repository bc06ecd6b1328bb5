<%@ Page Title="Tax Agent" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="View.aspx.cs" Inherits="CyveNo.Registration.Agent.View" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Tax Agent <%= HttpUtility.HtmlEncode(GetItem.TaxAgentName) %></h1>
    <table>
        <tr><th>Reference number</th><td><%= HttpUtility.HtmlEncode(GetItem.TaxAgentReferenceNumber) %></td></tr>
        <tr><th>UTIN</th><td><%= HttpUtility.HtmlEncode(GetUtin) %></td></tr>
        <tr><th>JTB TIN</th><td><%= HttpUtility.HtmlEncode(GetItem.JtbUtin) %></td></tr>
        <tr><th>Registration no.</th><td><%= HttpUtility.HtmlEncode(GetItem.RegistrationNo) %></td></tr>
        <tr><th>Phone</th><td><%= HttpUtility.HtmlEncode(GetItem.PhoneNo) %></td></tr>
        <tr><th>E-mail</th><td><%= HttpUtility.HtmlEncode(GetItem.Email) %></td></tr>
        <tr><th>Address</th><td><%= HttpUtility.HtmlEncode(GetItem.OrganisationAddress) %></td></tr>
        <tr><th>Revenue office</th><td><%= HttpUtility.HtmlEncode(GetItem.RevenueOfficeName) %></td></tr>
        <tr><th>Status</th><td><%= HttpUtility.HtmlEncode(GetItem.IsActiveStatus) %></td></tr>
    </table>
    <% if (CanRegister) { %>
    <p><asp:Button ID="btnEdit" runat="server" Text="Edit" OnClick="OnBtnEditClick" /></p>
    <% } %>
</asp:Content>
