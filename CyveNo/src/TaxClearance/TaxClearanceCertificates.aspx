<%@ Page Title="TCC History" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="TaxClearanceCertificates.aspx.cs" Inherits="CyveNo.TaxClearance.TaxClearanceCertificates" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Tax Clearance Certificates</h1>
    <p>Mail to <label>name <input id="mailName" value="<%= HttpUtility.HtmlAttributeEncode(GetUserSettings.Fullname) %>" /></label>
       <label>e-mail <input id="mailAddress" value="<%= HttpUtility.HtmlAttributeEncode(GetUserSettings.EmailAddress) %>" /></label></p>
    <table id="certificates" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        function mailCertificate(row) {
            api('POST', turl + '/sendmail', [row.TccNo], { nm: document.getElementById('mailName').value, ea: document.getElementById('mailAddress').value }).then(function (r) {
                showMessage(null, r.StatusMessage, r.Status);
            });
        }
        grid('certificates', turl + '/certificates', function (row) {
            return { 'Print': purl + encodeURIComponent(row.TccNo), 'Mail': mailCertificate };
        });
    </script>
</asp:Content>
