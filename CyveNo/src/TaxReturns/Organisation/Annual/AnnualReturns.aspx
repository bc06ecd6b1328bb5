<%@ Page Title="Annual Returns" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="AnnualReturns.aspx.cs" Inherits="CyveNo.TaxReturns.Organisation.Annual.AnnualReturns" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Employer Annual Returns</h1>
    <p><label>Tax year <select id="year" data-num onchange="loadReturns()"></select></label>
       <a href="<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.NewAnnualReturns) %>">Upload annual returns</a></p>
    <table id="returns" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var viewUrl = '<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.ViewAnnualReturns) %>/';
        function loadReturns() {
            var year = Number(document.getElementById('year').value);
            grid('returns', aurl + '/annualReturns/agent/view' + (year ? qs({ filter: JSON.stringify(['Year', '=', year]) }) : ''), function (row) {
                return { 'View': viewUrl + encodeURIComponent(row.TaxAgentReferenceNumber) + '/' + row.Year };
            });
        }
        fillSelect('year', [{ Name: 'All', Value: 0 }].concat(yrSr.map(function (y) { return { Name: y.Name, Value: y.Name }; })));
        loadReturns();
    </script>
</asp:Content>
