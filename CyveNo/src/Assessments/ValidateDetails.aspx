<%@ Page Title="Assessment Details" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ValidateDetails.aspx.cs" Inherits="CyveNo.Assessments.ValidateDetails" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1><%= GetCaption %></h1>
    <p><%= HttpUtility.HtmlEncode(GetItem.PayerName) %> &mdash; UTIN <%= HttpUtility.HtmlEncode(GetItem.PayerUtin) %>, reference <%= HttpUtility.HtmlEncode(GetItem.TaxPayerReferenceNumber) %></p>
    <p id="years"></p>
    <h2>Business income</h2><table id="BusinessItems" border="1"></table>
    <h2>Employment income</h2><table id="EmploymentIncome" border="1"></table>
    <h2>Non-taxable income</h2><table id="NonTaxableIncome" border="1"></table>
    <h2>Income with deduction</h2><table id="IncomeWithDeduction" border="1"></table>
    <h2>Other income</h2><table id="OtherIncome" border="1"></table>
    <p><button type="button" onclick="submitAssessment()"><%= IsApproval ? "Approve" : "Submit" %></button>
       <a id="backLink" href="#">Back to list</a></p>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var master = null;
        document.getElementById('backLink').href = curl;
        function editTable(tableId, items) {
            var t = document.getElementById(tableId);
            t.innerHTML = '<tr><th>Item</th><th>Year 1</th><th>Year 2</th><th>Year 3</th></tr>';
            (items || []).forEach(function (item) {
                var tr = t.insertRow();
                tr.insertCell().textContent = item.ItemName;
                ['Year1', 'Year2', 'Year3'].forEach(function (y) {
                    var input = document.createElement('input');
                    input.value = item[y] == null ? '' : item[y];
                    input.disabled = !item.IsEditable;
                    input.onchange = function () { item[y] = input.value; };
                    tr.insertCell().appendChild(input);
                });
            });
        }
        api('GET', aurl + '/assessment/details' + qs({ payerReferenceNumber: pf, tt: tt })).then(function (r) {
            if (!r.Status) { showMessage(null, r.StatusMessage, false); return; }
            master = r.ResponseObject;
            document.getElementById('years').textContent = 'Years: ' + (master.YearList || []).map(function (y) { return y.Value + ' = ' + y.Name; }).join(', ');
            ['BusinessItems', 'EmploymentIncome', 'NonTaxableIncome', 'IncomeWithDeduction', 'OtherIncome'].forEach(function (k) { editTable(k, master[k]); });
        });
        function submitAssessment() {
            if (!master) return;
            api('POST', aurl + '/assessment/details', master, { PFN: pf, TT: String(tt) }).then(function (r) {
                showMessage(null, r.StatusMessage, r.Status);
            });
        }
    </script>
</asp:Content>
