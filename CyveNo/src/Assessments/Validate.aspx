<%@ Page Title="Assessments" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Validate.aspx.cs" Inherits="CyveNo.Assessments.Validate" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Assessments Awaiting <%= GetTitleCaption %></h1>
    <table id="assessments" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var detailsUrl = '<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.ValidateAssessmentDetails) %>';
        grid('assessments', aurl + '/assessments/validate' + qs({ tt: tt }), function (row) {
            var open = {};
            open['Open'] = detailsUrl + '/' + encodeURIComponent(row.TaxPayerReferenceNumber) + '/' + tt;
            return open;
        });
    </script>
</asp:Content>
