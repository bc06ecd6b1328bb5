<%@ Page Title="Objection Details" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ValidateDetails.aspx.cs" Inherits="CyveNo.Assessments.Objection.ValidateDetails" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Objection <%= HttpUtility.HtmlEncode(GetItem.ObjectionRefNo) %></h1>
    <table>
        <tr><th>Payer</th><td><%= HttpUtility.HtmlEncode(GetItem.PayerName) %> (<%= HttpUtility.HtmlEncode(GetItem.PayerUtin) %>)</td></tr>
        <tr><th>Assessment</th><td><%= HttpUtility.HtmlEncode(GetItem.AssessmentNo) %></td></tr>
        <tr><th>Gross income</th><td><%= GetItem.GrossIncome.ToString("N2") %></td></tr>
        <tr><th>Tax</th><td><%= GetItem.Tax.ToString("N2") %></td></tr>
        <tr><th>Raised by</th><td><%= HttpUtility.HtmlEncode(GetItem.CreatedBy) %></td></tr>
    </table>
    <h2>Reviews</h2>
    <table border="1">
        <tr><th>Gross income</th><th>Tax</th><th>Status</th><th>By</th><th>Date</th><th>Comment</th></tr>
        <asp:Repeater ID="rptObjectionDetails" runat="server">
            <ItemTemplate>
                <tr>
                    <td><%# Eval("GrossIncome", "{0:N2}") %></td>
                    <td><%# Eval("Tax", "{0:N2}") %></td>
                    <td><%# Eval("ApprovalStatus") %></td>
                    <td><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("ApprovedBy"))) %></td>
                    <td><%# Eval("ApprovedDate") %></td>
                    <td><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("ApprovedComment"))) %></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <h2>Documents</h2>
    <ul id="documents"></ul>
    <div id="reviewForm" class="<%= GetSubmitClass %>">
        <p><label>Gross income <input name="GrossIncome" type="number" step="0.01" value="<%= GetItem.GrossIncome.ToString(System.Globalization.CultureInfo.InvariantCulture) %>" /></label></p>
        <p><label>Decision <select name="Status"><option value="true">Accept</option><option value="false">Refuse</option></select></label></p>
        <p><label>Comments <textarea name="Comments"></textarea></label></p>
        <p><button type="button" onclick="submitReview()"><%= GetSubmitCaption %></button> <a id="backLink" href="#">Back to list</a></p>
    </div>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var appRoot = '<%= ResolveUrl("~/") %>';
        document.getElementById('backLink').href = vurl;
        (typeof dp !== 'undefined' && dp ? dp : []).forEach(function (path) {
            var li = document.createElement('li'), a = document.createElement('a');
            a.href = path.indexOf('~/') === 0 ? appRoot + path.substring(2) : path;
            a.textContent = path.substring(path.lastIndexOf('/') + 1);
            li.appendChild(a);
            document.getElementById('documents').appendChild(li);
        });
        function submitReview() {
            postForm('reviewForm', aurl + '/objection/validate/details', function (f) {
                return {
                    ObjectionRefNo: typeof orn !== 'undefined' ? orn : null, AssessmentId: typeof aid !== 'undefined' ? aid : 0,
                    ObjectionId: oid, ReferenceNumber: prn, GrossIncome: Number(f.GrossIncome), Comments: f.Comments,
                    Status: f.Status, IsApproval: ty, UserRole: gur
                };
            });
        }
    </script>
</asp:Content>
