<%@ Page Title="New Assessment" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="NewReturns.aspx.cs" Inherits="CyveNo.TaxReturns.Individual.NewReturns" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Individual Income Tax Returns</h1>
    <div id="returnsForm">
        <p><label>Payer reference number <input name="TaxPayerReferenceNumber" id="TaxPayerReferenceNumber" /></label></p>
        <p><label>Tax year <select name="PeriodId" id="year" data-num></select></label>
           <label>Income source <select name="IncomeSourceClassifyId" id="classify" data-num></select></label></p>
        <p><label>Business name <input name="BusinessName" /></label> <label>Type <select name="BusinessType" id="businessType"></select></label>
           <label>Business income <input name="BusinessIncome" type="number" step="0.01" /></label></p>
        <p><label>Employer <input name="EmployerName" /></label> <label>Employment income <input name="EmploymentIncome" type="number" step="0.01" /></label></p>
        <p><label>Other income <input name="OtherName" /></label> <label>Amount <input name="OtherIncome" type="number" step="0.01" /></label></p>
        <p>Gross income <span id="gross">0</span> <button type="button" onclick="computeTax()">Compute tax</button></p>
        <p><label>Total reliefs <input name="TotalReliefs" id="TotalReliefs" type="number" step="0.01" /></label>
           <label>Tax payable <input name="TaxPayable" id="TaxPayable" type="number" step="0.01" /></label></p>
        <p><label>Documents <input type="file" id="documents" multiple /></label></p>
        <p><button type="button" onclick="submitReturns()">Submit returns</button></p>
    </div>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        // the returns as payer/incomeTaxReturnsNew reads them (TaxPayerIncomeTaxReturnsViewModel)
        function returns() {
            var f = formValues('returnsForm'), gross = (f.BusinessIncome || 0) + (f.EmploymentIncome || 0) + (f.OtherIncome || 0);
            document.getElementById('gross').textContent = gross;
            return {
                TaxPayerReferenceNumber: f.TaxPayerReferenceNumber, IncomeSourceClassifyId: f.IncomeSourceClassifyId,
                Period: yrs.filter(function (y) { return y.Value === f.PeriodId; })[0],
                TaxInfo: { GrossIncome: gross, TotalReliefs: f.TotalReliefs || 0, TaxPayable: f.TaxPayable || 0 },
                BusinessIncome: [{ BusinessName: f.BusinessName, IncomeSource: f.BusinessType, Amount: f.BusinessIncome || 0 }],
                EmploymentIncome: [{ Name: f.EmployerName, EmploymentIncomeSource: [{ ReturnsId: 1, Amount: f.EmploymentIncome || 0 }] }],
                OtherIncome: [{ ReturnsName: f.OtherName, Amount: f.OtherIncome || 0 }]
            };
        }
        function computeTax() {
            var r = returns();
            api('POST', aurl + '/assessment/ComputeTaxBasedFinacialAct2023', { GrossIncome: r.TaxInfo.GrossIncome, NoOfMonths: 12, TaxFiscalPeriod: String(r.Period.Name) }).then(function (c) {
                if (!c.Succeeded) { showMessage(null, c.Message, false); return; }
                document.getElementById('TotalReliefs').value = c.Data.TotalReliefs;
                document.getElementById('TaxPayable').value = c.Data.FinalProRatedTaxPayable;
            });
        }
        function submitReturns() {
            var r = returns(), data = new FormData(), files = [];
            Array.prototype.forEach.call(document.getElementById('documents').files, function (f, i) {
                files.push({ FileName: 'document' + i, FileType: 1 });
                data.append('document' + i, f);
            });
            data.append('Inputs', JSON.stringify(r));
            data.append('FileDetails', JSON.stringify(files));
            api('POST', aurl + '/payer/incomeTaxReturnsNew', data, { RFN: r.TaxPayerReferenceNumber }).then(function (x) {
                if (x.Status) location.href = curl + '/' + encodeURIComponent(x.ReferenceNumber) + '/' + x.ResponseObject;
                else showMessage(null, x.StatusMessage, false);
            });
        }
        fillSelect('year', yrs);
        fillSelect('businessType', bts);
        api('GET', turl + '/get-income-source-classification-list').then(function (r) {
            fillSelect('classify', rowsOf(r), 'IncomeSourceClassifyItemName', 'IncomeSourceClassifyItemId');
        });
        if (sa) {
            document.getElementById('TaxPayerReferenceNumber').value = sa;
            document.getElementById('TaxPayerReferenceNumber').readOnly = true;
        }
    </script>
</asp:Content>
