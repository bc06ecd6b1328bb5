<%@ Page Title="Confirmation" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Confirmation.aspx.cs" Inherits="CyveNo.TaxReturns.Individual.Confirmation" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Income Tax Returns Submitted</h1>
    <p>Payer reference <%= HttpUtility.HtmlEncode(GetPayerReferenceNumber) %>, transaction <%= GetTransactionId %>.</p>
    <% if (ShowPrint) { %><p><a href="<%= HttpUtility.HtmlAttributeEncode(ActionUrl) %>">Print the assessment notice</a></p><% } %>
</asp:Content>
