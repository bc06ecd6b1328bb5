<%@ Page Title="Authorize TCC" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" Inherits="CyveNo.TaxClearance.TaxClearancePage" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>TCCs Awaiting Authorization</h1>
    <p><label>Comments <textarea id="comments"></textarea></label></p>
    <table id="certificates" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        function decide(row, approve) {
            api('POST', turl + '/certificates/approval', [{
                TccNo: row.TccNo, TaxPayerReferenceNumber: row.TaxPayerReferenceNumber, ApprovalStatus: approve,
                ApprovedBy: sui.Fullname + '<' + sui.Username + '>', ApprovalComments: document.getElementById('comments').value
            }]).then(function (r) {
                showMessage(null, r.StatusMessage, r.Status);
                loadCertificates();
            });
        }
        function loadCertificates() {
            grid('certificates', turl + '/certificates/approval', function () {
                return { 'Authorize': function (row) { decide(row, true); }, 'Refuse': function (row) { decide(row, false); } };
            });
        }
        loadCertificates();
    </script>
</asp:Content>
