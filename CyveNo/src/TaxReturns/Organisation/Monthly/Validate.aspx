<%@ Page Title="Monthly Returns" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Validate.aspx.cs" Inherits="CyveNo.TaxReturns.Organisation.Monthly.Validate" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1><%= GetTitle %></h1>
    <table id="returns" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var detailsUrl = '<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.ViewMonthlyReturnsValidationDetails) %>/';
        grid('returns', aurl + '/monthlyReturns/agent/validate' + qs({ ty: ty }), function (row) {
            return { 'Open': detailsUrl + encodeURIComponent(row.TaxAgentReferenceNumber) + '/' + row.MonthId + '/' + row.Year <%= UrlExtensions %> };
        });
    </script>
</asp:Content>
