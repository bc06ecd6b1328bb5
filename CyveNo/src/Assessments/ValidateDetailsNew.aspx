<%@ Page Title="Assessment Details" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ValidateDetailsNew.aspx.cs" Inherits="CyveNo.Assessments.ValidateDetailsNew" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1><%= GetCaption %></h1>
    <p><%= HttpUtility.HtmlEncode(GetItem.PayerName) %> &mdash; UTIN <%= HttpUtility.HtmlEncode(GetItem.PayerUtin) %>, reference <%= HttpUtility.HtmlEncode(GetItem.TaxPayerReferenceNumber) %></p>
    <h2>Assessments</h2>
    <table id="summary" border="1"></table>
    <div id="detailsForm" style="display:none">
        <h2>Assessment <span id="assessmentNo"></span></h2>
        <table id="incomes" border="1"></table>
        <p><label>Decision <select name="Status"><option value="true"><%= IsApproval ? "Approve" : "Validate" %></option><option value="false">Reject</option></select></label></p>
        <p><label>Approval status <input name="SenderApprovalStatus" id="SenderApprovalStatus" /></label></p>
        <p><label>Comments <textarea name="Comments"></textarea></label></p>
        <p><button type="button" onclick="submitAssessment()">Submit</button></p>
    </div>
    <p><a id="backLink" href="#">Back to list</a> | <a id="editorLink" href="#">Three-year editor</a></p>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var sections = ['BusinessIncome', 'Employment', 'NonTaxable', 'IncomeWithTax', 'OtherIncome'];
        var current = null, incomes = [];
        document.getElementById('backLink').href = curl;
        document.getElementById('editorLink').href = '<%= ResolveUrl("~/Assessments/ValidateDetails") %>/' + encodeURIComponent(pf) + '/' + tt;
        function openAssessment(row) {
            current = row;
            document.getElementById('assessmentNo').textContent = row.AssessmentNo;
            api('GET', aurl + '/assessment/details/display' + qs({ payerReferenceNumber: pf, tt: tt, ai: row.AssessmentId })).then(function (r) {
                if (!r.Status) { showMessage(null, r.StatusMessage, false); return; }
                var view = r.ResponseObject, t = document.getElementById('incomes');
                document.getElementById('SenderApprovalStatus').value = view.UserRoleCaption || '';
                t.innerHTML = '<tr><th>Income</th><th>Declared</th><th>Approvals</th><th>Amount</th></tr>';
                incomes = [];
                sections.forEach(function (s) {
                    var item = view[s];
                    if (!item || !item.Maker) return;
                    var source = { Income: item.Maker.Amount, Comments: '', IncomeTypeId: item.Maker.IncomeTypeId };
                    incomes.push(source);
                    var tr = t.insertRow(), input = document.createElement('input');
                    tr.insertCell().textContent = s;
                    tr.insertCell().textContent = item.Maker.Amount;
                    tr.insertCell().textContent = (item.Approvals || []).map(function (a) { return a.Amount + ' (' + a.CreatedBy + ')'; }).join('; ');
                    input.type = 'number';
                    input.value = item.Maker.Amount;
                    input.onchange = function () { source.Income = Number(input.value); };
                    tr.insertCell().appendChild(input);
                });
                document.getElementById('detailsForm').style.display = '';
            });
        }
        function submitAssessment() {
            postForm('detailsForm', aurl + '/assessment/details/display', function (f) {
                incomes.forEach(function (x) { x.Comments = f.Comments; });
                return { AssessmentItem: current, SenderApprovalStatus: f.SenderApprovalStatus, IncomeSources: incomes, Status: f.Status };
            }, { PFN: pf, TT: String(tt) });
        }
        grid('summary', aurl + '/assessment/details/summary' + qs({ payerReferenceNumber: pf, tt: tt }), function () {
            return { 'Open': openAssessment };
        });
    </script>
</asp:Content>
