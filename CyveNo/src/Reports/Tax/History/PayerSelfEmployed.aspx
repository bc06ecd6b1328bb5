<%@ Page Title="Tax History (Self-Employed)" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="PayerSelfEmployed.aspx.cs" Inherits="CyveNo.Reports.Tax.History.PayerSelfEmployed" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Tax History (Self-Employed)</h1>
    <p><label>Payer reference number <input id="rfn" /></label>
       <button type="button" onclick="loadHistory()">Show history</button> <span id="payerName"></span></p>
    <table id="history" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        function loadHistory() {
            var prn = document.getElementById('rfn').value;
            api('GET', rurl + '/payer' + qs({ payerReferenceNumber: prn })).then(function (r) {
                var p = r && r.ResponseObject ? r.ResponseObject : r;
                document.getElementById('payerName').textContent = p && p.PayerName ? p.PayerName : '';
            });
            grid('history', aurl + '/tax/history/selfEmployed' + qs({ rfn: prn }));
        }
        if (sa) {
            document.getElementById('rfn').value = sa;
            document.getElementById('rfn').readOnly = true;
            loadHistory();
        }
    </script>
</asp:Content>
