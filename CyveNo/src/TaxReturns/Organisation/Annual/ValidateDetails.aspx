<%@ Page Title="Annual Returns" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ValidateDetails.aspx.cs" Inherits="CyveNo.TaxReturns.Organisation.Annual.ValidateDetails" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1><%= GetTitle %></h1>
    <% if (GetItem != null) { %>
    <table>
        <tr><th>Employer</th><td><%= HttpUtility.HtmlEncode(GetItem.TaxAgentName) %> (<%= HttpUtility.HtmlEncode(GetItem.TaxAgentUtin) %>)</td></tr>
        <tr><th>Year</th><td><%= GetYear %></td></tr>
        <tr><th>Employees</th><td><%= GetItem.RecordCount %></td></tr>
        <tr><th>Gross income</th><td><%= GetItem.GrossIncome.ToString("N2") %></td></tr>
        <tr><th>Tax deducted</th><td><%= GetItem.TaxDeducted.ToString("N2") %></td></tr>
        <tr><th>Tax payable</th><td><%= GetItem.TaxPayable.ToString("N2") %> (<%= GetItem.NetDeductionCaption %>)</td></tr>
    </table>
    <% } %>
    <table id="employees" border="1"></table>
    <h2>Comments</h2>
    <table border="1">
        <tr><th>Status</th><th>By</th><th>Date</th><th>Comment</th></tr>
        <asp:Repeater ID="rptComments" runat="server">
            <ItemTemplate>
                <tr>
                    <td><%# Eval("ApprovalStatus") %></td>
                    <td><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("ApprovedBy"))) %></td>
                    <td><%# Eval("ApprovalDate") %></td>
                    <td><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("ApprovalComments"))) %></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <div id="decisionForm">
        <p><label>Decision <select name="Status"><option value="true"><%= IsApproval ? "Approve" : "Validate" %></option><option value="false">Reject</option></select></label></p>
        <p><label>Comments <textarea name="Comments"></textarea></label></p>
        <p><button type="button" onclick="submitDecision()">Submit</button> <a id="backLink" href="#">Back to list</a></p>
    </div>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        document.getElementById('backLink').href = rturl;
        grid('employees', aurl + '/annualReturns/agent/validate/details' + qs({ rfn: arn, yr: yr, ty: ty, bat: bat }));
        function submitDecision() {
            postForm('decisionForm', aurl + '/annualReturns/agent/validate/details', function (f) {
                return { Year: yr, ReferenceNumber: arn, BatchId: bat, Comments: f.Comments, Status: f.Status, IsApproval: ty };
            });
        }
    </script>
</asp:Content>
