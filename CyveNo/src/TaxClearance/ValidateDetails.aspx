<%@ Page Title="TCC Application" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ValidateDetails.aspx.cs" Inherits="CyveNo.TaxClearance.ValidateDetails" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>TCC Application</h1>
    <p><%= HttpUtility.HtmlEncode(Payer.PayerName) %> &mdash; UTIN <%= HttpUtility.HtmlEncode(Payer.PayerUtin) %>, reference <%= HttpUtility.HtmlEncode(Payer.TaxPayerReferenceNumber) %></p>
    <h2>Approved assessments</h2>
    <table id="assessments" border="1"></table>
    <h2>Payments</h2>
    <table id="payments" border="1"></table>
    <div id="validateForm">
        <p><label>Comments <textarea name="Comments"></textarea></label></p>
        <p><button type="button" onclick="validateApplication()">Validate</button> <a id="backLink" href="#">Back to list</a></p>
    </div>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        document.getElementById('backLink').href = vurl;
        api('GET', turl + '/validation/application/details/' + encodeURIComponent(pf) + '/' + aid).then(function (r) {
            if (!r.Status) { showMessage(null, r.StatusMessage, false); return; }
            fillTable('assessments', r.ResponseObject.Assessments);
            fillTable('payments', r.ResponseObject.Payments);
        });
        function validateApplication() {
            postForm('validateForm', turl + '/validation/application/details', function (f) {
                return { ReferenceNumber: pf, AppId: aid, Comments: f.Comments };
            }).then(function (r) {
                if (r.Status && r.ResponseObject) showMessage(null, r.StatusMessage + ' TCC ' + r.ResponseObject, true);
            });
        }
    </script>
</asp:Content>
