<%@ Page Title="Payment History" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="PaymentHistory.aspx.cs" Inherits="CyveNo.Payments.PaymentHistory" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Payment History</h1>
    <p><label>Payer type <select id="payerType"></select></label>
       <label>Payer / agent reference number <input id="referenceNumber" /></label>
       <button type="button" onclick="loadPayments()">Show payments</button></p>
    <table id="payments" border="1"></table>
    <p><a id="exemptionLink" href="#">Exemption service</a></p>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        function loadPayments() {
            grid('payments', curl + '/payments/utin' + qs({
                isIndividual: document.getElementById('payerType').value === 'I',
                referenceNumber: document.getElementById('referenceNumber').value
            }));
        }
        fillSelect('payerType', pt);
        document.getElementById('exemptionLink').href = exCurl;
        if (inp) {
            document.getElementById('payerType').value = 'I';
            document.getElementById('referenceNumber').value = sui.ReferenceNumber;
            loadPayments();
        }
    </script>
</asp:Content>
