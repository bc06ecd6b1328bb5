<%@ Page Title="Taxpayer" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ViewPayer.aspx.cs" Inherits="CyveNo.Registration.Payer.ViewPayer" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Taxpayer <%= HttpUtility.HtmlEncode(GetItemDetails.PayerName) %><%= IsUserProfile ? " (my profile)" : "" %></h1>
    <table>
        <tr><th>Reference number</th><td><%= HttpUtility.HtmlEncode(GetItemDetails.TaxPayerReferenceNumber) %></td></tr>
        <tr><th>UTIN</th><td><%= HttpUtility.HtmlEncode(GetItemDetails.PayerUtin) %></td></tr>
        <tr><th>Phone</th><td><%= HttpUtility.HtmlEncode(GetItemDetails.PhoneNo) %></td></tr>
        <tr><th>E-mail</th><td><%= HttpUtility.HtmlEncode(GetItemDetails.Email) %></td></tr>
        <tr><th>Date of birth</th><td><%= GetItemDetails.DateOfBirth %></td></tr>
        <tr><th>Employer</th><td><%= HttpUtility.HtmlEncode(GetItemDetails.TaxAgentName) %> (<%= HttpUtility.HtmlEncode(GetItemDetails.TaxAgentUtin) %>)</td></tr>
        <tr><th>Payer type</th><td><%= HttpUtility.HtmlEncode(GetItemDetails.TaxPayerTypeName) %></td></tr>
        <tr><th>Revenue office</th><td id="revenueOfficeName"><%= HttpUtility.HtmlEncode(GetItemDetails.RevenueOfficeName) %></td></tr>
        <tr><th>State registry</th><td><%= HttpUtility.HtmlEncode(GetItem.PayerName) %>, <%= HttpUtility.HtmlEncode(GetItem.Occupation) %>, <%= HttpUtility.HtmlEncode(GetItem.AddressLine1) %> <%= HttpUtility.HtmlEncode(GetItem.City) %></td></tr>
    </table>
    <div id="editor" style="display:none">
        <h2>Maintain</h2>
        <p><label>Revenue office <select id="revOffice"></select></label> <button type="button" onclick="saveField('revOffice', document.getElementById('revOffice').value)">Save</button></p>
        <p><label>JTB TIN <input id="jtbTin" /></label> <button type="button" onclick="saveField('jtbUtinId', document.getElementById('jtbTin').value)">Save</button></p>
    </div>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var recordKey = typeof pk !== 'undefined' ? pk : '<%= HttpUtility.JavaScriptStringEncode(GetItemDetails.TaxPayerReferenceNumber) %>';
        function saveField(name, value) {
            api('POST', rurl + '/viewPayer/editable', { Name: name, Pk: recordKey, Value: value }).then(function (r) {
                showMessage(null, r.StatusMessage, r.Status);
            });
        }
        fillSelect('revOffice', rv, 'Name', 'Value', typeof pv !== 'undefined' ? pv : -1);
        if (cr) document.getElementById('editor').style.display = '';
    </script>
</asp:Content>
