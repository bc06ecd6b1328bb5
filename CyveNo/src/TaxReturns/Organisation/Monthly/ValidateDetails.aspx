<%@ Page Title="Monthly Returns" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ValidateDetails.aspx.cs" Inherits="CyveNo.TaxReturns.Organisation.Monthly.ValidateDetails" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1><%= GetTitle %></h1>
    <% if (GetItem != null) { %>
    <table>
        <tr><th>Employer</th><td><%= HttpUtility.HtmlEncode(GetItem.TaxAgentName) %> (<%= HttpUtility.HtmlEncode(GetItem.TaxAgentUtin) %>)</td></tr>
        <tr><th>Period</th><td><%= GetMonth %>/<%= GetYear %></td></tr>
        <tr><th>Employees</th><td><%= GetItem.RecordCount %></td></tr>
        <tr><th>Gross income</th><td><%= GetItem.GrossIncome.ToString("N2") %></td></tr>
        <tr><th>Tax deducted</th><td><%= GetItem.TaxDeducted.ToString("N2") %></td></tr>
        <tr><th>Tax payable</th><td><%= GetItem.TaxPayable.ToString("N2") %> (<%= GetItem.NetDeductionCaption %>)</td></tr>
    </table>
    <% } %>
    <table id="employees" border="1"></table>
    <div id="decisionForm">
        <p><label>Decision <select name="Status"><option value="true"><%= IsApproval ? "Approve" : "Validate" %></option><option value="false">Reject</option></select></label></p>
        <p><label>Comments <textarea name="Comments"></textarea></label></p>
        <p><button type="button" onclick="submitDecision()">Submit</button> <a id="backLink" href="#">Back to list</a></p>
    </div>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        document.getElementById('backLink').href = rturl;
        grid('employees', aurl + '/monthlyReturns/agent/validate/details' + qs({ rfn: arn, yr: yr, mt: mt, ty: ty }));
        function submitDecision() {
            postForm('decisionForm', aurl + '/monthlyReturns/agent/validate/details', function (f) {
                return { Year: yr, Month: mt, ReferenceNumber: arn, Comments: f.Comments, Status: f.Status, IsApproval: ty };
            });
        }
    </script>
</asp:Content>
