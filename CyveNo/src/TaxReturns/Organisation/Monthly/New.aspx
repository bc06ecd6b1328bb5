<%@ Page Title="Upload Monthly Returns" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="New.aspx.cs" Inherits="CyveNo.TaxReturns.Organisation.Monthly.New" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Upload Employer Monthly Returns</h1>
    <p><label>Employer (tax agent) <select id="agent" onchange="pickAgent()"></select></label></p>
    <p><label>Month <select id="month" onchange="pickPeriod()">
            <option value="01">January</option><option value="02">February</option><option value="03">March</option>
            <option value="04">April</option><option value="05">May</option><option value="06">June</option>
            <option value="07">July</option><option value="08">August</option><option value="09">September</option>
            <option value="10">October</option><option value="11">November</option><option value="12">December</option>
        </select></label>
       <label>Year <input id="periodYear" type="number" onchange="pickPeriod()" /></label></p>
    <p><label>Returns file (.xlsx) <input type="file" name="returnsFile" accept=".xlsx,.xls" /></label>
       <a id="templateLink" href="#">Download the template</a></p>
    <asp:HiddenField ID="hfSelectedAgent" runat="server" />
    <asp:HiddenField ID="hfSelectedAgentUtin" runat="server" />
    <asp:HiddenField ID="hfPeriod" runat="server" />
    <p><asp:Button ID="btnFinish" runat="server" Text="Upload" OnClick="OnBtnFinish" /></p>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var agents = [];
        document.getElementById('templateLink').href = rurl + 'Downloads/MonthlyReturnsTemplate.xlsx';
        function pickAgent() {
            var ref = document.getElementById('agent').value;
            document.getElementById(hfsa).value = ref;
            document.getElementById(hfsau).value = '';
            agents.forEach(function (a) { if (a.TaxAgentReferenceNumber === ref) document.getElementById(hfsau).value = a.TaxAgentUtin; });
            document.getElementById(fb).disabled = !ref;
        }
        function pickPeriod() {
            document.getElementById(hfp).value = document.getElementById('month').value + '/' + document.getElementById('periodYear').value;
        }
        document.getElementById('periodYear').value = new Date().getFullYear();
        pickPeriod();
        api('GET', '<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.RegistrationServiceUrl) %>/agentList').then(function (reply) {
            agents = rowsOf(reply);
            fillSelect('agent', [{ TaxAgentName: '-Select employer-', TaxAgentReferenceNumber: '' }].concat(agents), 'TaxAgentName', 'TaxAgentReferenceNumber', sa || document.getElementById(hfsa).value);
            pickAgent();
        });
    </script>
</asp:Content>
