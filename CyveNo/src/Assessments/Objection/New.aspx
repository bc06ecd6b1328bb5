<%@ Page Title="Raise Objection" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="New.aspx.cs" Inherits="CyveNo.Assessments.Objection.New" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Raise an Objection to an Assessment</h1>
    <div id="divShowDescription" runat="server">
        <p>Pick one of the payer's approved assessments, state the income you object with, explain why and attach supporting documents.</p>
    </div>
    <div id="objectionForm">
        <p><label>Payer reference number <input name="TaxPayerReferenceNumber" id="TaxPayerReferenceNumber" /></label>
           <button type="button" onclick="loadAssessments()">Load assessments</button> <span id="payerName"></span></p>
        <table id="assessments" border="1"></table>
        <p><label>Assessment <select name="AssessmentId" id="AssessmentId" data-num></select></label></p>
        <p><label>Income <input name="Income" type="number" step="0.01" /></label></p>
        <p><label>Comments <textarea name="Comments"></textarea></label></p>
        <p><label>Documents <input type="file" id="documents" multiple /></label></p>
        <p><button type="button" onclick="submitObjection()">Submit objection</button></p>
    </div>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var payerAssessments = [];
        function loadAssessments() {
            var prn = document.getElementById('TaxPayerReferenceNumber').value;
            api('GET', rurl + '/payer' + qs({ payerReferenceNumber: prn })).then(function (r) {
                var p = r && r.ResponseObject ? r.ResponseObject : r;
                document.getElementById('payerName').textContent = p && p.PayerName ? p.PayerName : '';
            });
            grid('assessments', aurl + '/objection' + qs({ payerRefNum: prn })).then(function (list) {
                payerAssessments = list;
                fillSelect('AssessmentId', list, 'AssessmentNo', 'AssessmentId');
            });
        }
        function submitObjection() {
            var input = formValues('objectionForm'), data = new FormData(), names = [];
            input.Status = true;
            payerAssessments.forEach(function (a) { if (a.AssessmentId === input.AssessmentId) input.AssessmentNo = a.AssessmentNo; });
            Array.prototype.forEach.call(document.getElementById('documents').files, function (f, i) {
                names.push('document' + i);
                data.append('document' + i, f);
            });
            data.append('Input', JSON.stringify(input));
            data.append('FileDetails', JSON.stringify(names));
            api('POST', aurl + '/objection', data).then(function (r) {
                showMessage(null, r.StatusMessage + (r.Status && r.ResponseObject ? ' (' + r.ResponseObject + ')' : ''), r.Status);
            });
        }
        if (sa) {
            document.getElementById('TaxPayerReferenceNumber').value = sa;
            document.getElementById('TaxPayerReferenceNumber').readOnly = true;
            loadAssessments();
        }
    </script>
</asp:Content>
