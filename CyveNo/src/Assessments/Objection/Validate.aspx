<%@ Page Title="Objections" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Validate.aspx.cs" Inherits="CyveNo.Assessments.Objection.Validate" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Objections Awaiting <%= IsApproval ? "Approval" : "Validation" %></h1>
    <table id="objections" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var detailsUrl = '<%= GetUrl %>', userRole = <%= GetAppUserRole %>, transType = '<%= GetTransTypeString %>';
        grid('objections', aurl + '/objection/validate' + qs({ ty: ty }), function (row) {
            return { 'Open': detailsUrl + row.ObjectionId + '/' + encodeURIComponent(row.TaxPayerReferenceNumber) + '/' + sui.UserId + '/' + userRole + transType };
        });
    </script>
</asp:Content>
