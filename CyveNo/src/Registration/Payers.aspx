<%@ Page Title="Taxpayers" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Payers.aspx.cs" Inherits="CyveNo.Registration.Payers" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1><%= HttpUtility.HtmlEncode(PageCaption) %></h1>
    <% if (CanRegister) { %>
    <p><a href="<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.NewPayerPopUp) %>">Register a new taxpayer</a>
       <% if (!string.IsNullOrWhiteSpace(NewRegistration)) { %> | <a href="<%= HttpUtility.HtmlAttributeEncode(NewRegistration) %>">New registration portal</a><% } %></p>
    <% } %>
    <p><label>Payer type <select id="payerType" data-num onchange="loadPayers()"></select></label></p>
    <table id="payers" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var viewUrl = '<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.ViewPayer) %>/';
        function loadPayers() {
            grid('payers', rurl + '/payerList' + qs({
                pt: document.getElementById('payerType').value,
                isActiveOnly: typeof ia === 'undefined' || ia === 1
            }), function (row) {
                return { 'View': viewUrl + encodeURIComponent(row.TaxPayerReferenceNumber) };
            });
        }
        fillSelect('payerType', [{ Name: 'All', Value: 0 }].concat(pt));
        loadPayers();
    </script>
</asp:Content>
