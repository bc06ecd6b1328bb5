<%@ Page Title="High Net Worth Taxpayers" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="PayersHighNetWorth.aspx.cs" Inherits="CyveNo.Registration.HighNetWorth" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1><%= HttpUtility.HtmlEncode(PageCaption) %></h1>
    <p><label><input type="checkbox" id="includeAll" onchange="loadPayers()" /> Include all</label></p>
    <table id="payers" border="1"></table>
    <div id="flagForm">
        <h2>Flag / update a payer</h2>
        <p><label>Payer reference number <input name="TaxPayerReferenceNumber" id="TaxPayerReferenceNumber" /></label></p>
        <p><label>Minimum income <input name="MinimumIncome" id="MinimumIncome" type="number" step="0.01" /></label>
           <label>Proposed minimum income <input name="ProposedMinimumIncome" id="ProposedMinimumIncome" type="number" step="0.01" /></label></p>
        <p><label>Request <select name="RequestType" data-num><option value="1">Create</option><option value="2">Update</option></select></label>
           <label>Step <select name="ProcessType" data-num><option value="1">Request</option><% if (CanApprove) { %><option value="2">Process</option><% } %></select></label></p>
        <p><button type="button" onclick="savePayer()">Submit</button></p>
    </div>
    <% if (IsAuthorizer) { %>
    <p><button type="button" onclick="resetAll()">Reset all high net worth payers</button></p>
    <% } %>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var hnwUrl = '<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.AssessmentServiceUrl) %>';
        function loadPayers() {
            grid('payers', hnwUrl + '/allHighNetworthPayers' + qs({ includeAll: document.getElementById('includeAll').checked }), function () {
                return {
                    'Pick': function (r) {
                        ['TaxPayerReferenceNumber', 'MinimumIncome', 'ProposedMinimumIncome'].forEach(function (k) {
                            if (r[k] !== undefined) document.getElementById(k).value = r[k];
                        });
                    }
                };
            });
        }
        function savePayer() {
            postForm('flagForm', hnwUrl + '/updateHighNetworthPayerStatus', function (f) {
                f.ByWho = sui.Fullname + '<' + sui.Username + '>';
                return [f];
            }).then(loadPayers);
        }
        function resetAll() {
            api('POST', hnwUrl + '/reset-all-highNetworthPayers', {}).then(function (r) {
                showMessage(null, r.StatusMessage, r.Status !== false);
                loadPayers();
            });
        }
        loadPayers();
    </script>
</asp:Content>
