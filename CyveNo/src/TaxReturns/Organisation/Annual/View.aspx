<%@ Page Title="Annual Returns" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="View.aspx.cs" Inherits="CyveNo.TaxReturns.Organisation.Annual.View" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Annual Returns <%= GetYear %></h1>
    <% if (GetItem != null) { %>
    <table>
        <tr><th>Employer</th><td><%= HttpUtility.HtmlEncode(GetItem.TaxAgentName) %> (<%= HttpUtility.HtmlEncode(GetItem.TaxAgentUtin) %>)</td></tr>
        <tr><th>Employees</th><td><%= GetItem.RecordCount %></td></tr>
        <tr><th>Gross income</th><td><%= GetItem.GrossIncome.ToString("N2") %></td></tr>
        <tr><th>Tax deducted</th><td><%= GetItem.TaxDeducted.ToString("N2") %></td></tr>
        <tr><th>Tax payable</th><td><%= GetItem.TaxPayable.ToString("N2") %> (<%= GetItem.NetDeductionCaption %>)</td></tr>
        <tr><th>Tax remitted</th><td><%= GetItem.TaxRemitted.ToString("N2") %> (<%= GetItem.NetRemittanceCaption %>)</td></tr>
    </table>
    <% } %>
    <table id="employees" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        grid('employees', aurl + '/annualReturns/agent/details' + qs({ rfn: arn, yr: yr }));
    </script>
</asp:Content>
