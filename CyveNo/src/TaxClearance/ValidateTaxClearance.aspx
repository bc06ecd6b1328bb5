<%@ Page Title="TCC Applications" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" Inherits="CyveNo.TaxClearance.TaxClearancePage" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>TCC Applications Awaiting Validation</h1>
    <table id="applications" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var detailsUrl = '<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.ValidateTccApplicationDetails) %>';
        grid('applications', turl + '/validate/application', function (row) {
            return { 'Open': detailsUrl + '/' + encodeURIComponent(row.TaxPayerReferenceNumber) + '/' + row.TccApplicationId };
        });
    </script>
</asp:Content>
