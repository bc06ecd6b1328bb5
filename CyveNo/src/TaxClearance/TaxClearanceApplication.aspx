<%@ Page Title="Apply for TCC" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="TaxClearanceApplication.aspx.cs" Inherits="CyveNo.TaxClearance.TaxClearanceApplication" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Apply for a Tax Clearance Certificate</h1>
    <div id="tccForm">
        <p><label>Payer reference number <input name="ReferenceNumber" id="ReferenceNumber" /></label>
           <label>TCC year <select name="PeriodId" id="year" data-num></select></label></p>
        <p><button type="button" onclick="apply()">Apply</button></p>
    </div>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        // the requirement check takes the payer in its path; without one the application itself answers
        function apply() {
            var f = formValues('tccForm');
            var ready = f.ReferenceNumber ? api('GET', turl + '/clearance/requirements/' + encodeURIComponent(f.ReferenceNumber) + '/' + f.PeriodId) : Promise.resolve({ Status: true });
            ready.then(function (r) {
                if (!r.Status) { showMessage(null, r.StatusMessage, false); return; }
                postForm('tccForm', turl + '/clearance/requirements').then(function (x) {
                    if (x.Status) showMessage(null, x.StatusMessage + ' Application ' + x.ResponseObject, true);
                });
            });
        }
        fillSelect('year', yrs);
        if (sa) {
            document.getElementById('ReferenceNumber').value = sa;
            document.getElementById('ReferenceNumber').readOnly = true;
        }
    </script>
</asp:Content>
