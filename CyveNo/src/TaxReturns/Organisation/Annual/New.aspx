<%@ Page Title="Upload Annual Returns" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="New.aspx.cs" Inherits="CyveNo.TaxReturns.Organisation.Annual.New" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Upload Employer Annual Returns</h1>
    <p><label>Employer (tax agent) <select id="agent" onchange="pickAgent()"></select></label></p>
    <p><label>Tax year <asp:DropDownList ID="ddlYear" runat="server" DataTextField="Name" DataValueField="Value" /></label>
       <label>Return type <asp:DropDownList ID="ddlReturnType" runat="server" DataTextField="ReturnTypeName" DataValueField="ReturnTypeId" /></label></p>
    <p><label>Returns file (.xlsx) <input type="file" name="returnsFile" accept=".xlsx,.xls" /></label>
       <a id="templateLink" href="#">Download the template</a></p>
    <asp:HiddenField ID="hfSelectedAgent" runat="server" />
    <asp:HiddenField ID="hfSelectedAgentUtin" runat="server" />
    <p><asp:Button ID="btnFinish" runat="server" Text="Upload" OnClick="OnBtnFinish" /></p>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var agents = [];
        document.getElementById('templateLink').href = rurl + 'Downloads/AnnualReturnsTemplate.xlsx';
        function pickAgent() {
            var ref = document.getElementById('agent').value;
            document.getElementById(hfsa).value = ref;
            document.getElementById(hfsau).value = '';
            agents.forEach(function (a) { if (a.TaxAgentReferenceNumber === ref) document.getElementById(hfsau).value = a.TaxAgentUtin; });
            document.getElementById(fb).disabled = !ref;
        }
        api('GET', '<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.RegistrationServiceUrl) %>/agentList').then(function (reply) {
            agents = rowsOf(reply);
            fillSelect('agent', [{ TaxAgentName: '-Select employer-', TaxAgentReferenceNumber: '' }].concat(agents), 'TaxAgentName', 'TaxAgentReferenceNumber', sa || document.getElementById(hfsa).value);
            pickAgent();
        });
    </script>
</asp:Content>
