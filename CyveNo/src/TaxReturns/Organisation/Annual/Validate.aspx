<%@ Page Title="Annual Returns" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Validate.aspx.cs" Inherits="CyveNo.TaxReturns.Organisation.Annual.Validate" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1><%= GetTitle %></h1>
    <table id="returns" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var detailsUrl = '<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.ViewAnnualReturnsValidationDetails) %>/';
        grid('returns', aurl + '/annualReturns/agent/validate' + qs({ ty: ty }), function (row) {
            return { 'Open': detailsUrl + encodeURIComponent(row.TaxAgentReferenceNumber) + '/' + row.Year <%= UrlExtensions %> + '/' + encodeURIComponent(row.BatchId) };
        });
    </script>
</asp:Content>
