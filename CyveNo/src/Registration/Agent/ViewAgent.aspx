<%@ Page Title="Tax Agent" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ViewAgent.aspx.cs" Inherits="CyveNo.Registration.Agent.ViewAgent" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Tax Agent <%= HttpUtility.HtmlEncode(GetItemDetails.TaxAgentName) %><%= IsUserProfile ? " (my profile)" : "" %></h1>
    <table>
        <tr><th>Reference number</th><td><%= HttpUtility.HtmlEncode(GetItemDetails.TaxAgentReferenceNumber) %></td></tr>
        <tr><th>UTIN</th><td><%= HttpUtility.HtmlEncode(GetItemDetails.TaxAgentUtin) %></td></tr>
        <tr><th>Phone</th><td><%= HttpUtility.HtmlEncode(GetItemDetails.PhoneNo) %></td></tr>
        <tr><th>E-mail</th><td><%= HttpUtility.HtmlEncode(GetItemDetails.Email) %></td></tr>
        <tr><th>Registration no.</th><td><%= HttpUtility.HtmlEncode(GetItemDetails.RegistrationNo) %></td></tr>
        <tr><th>Office line</th><td><%= HttpUtility.HtmlEncode(GetItemDetails.OfficeLandLine) %></td></tr>
        <tr><th>Revenue office</th><td id="revenueOfficeName"><%= HttpUtility.HtmlEncode(GetItemDetails.RevenueOfficeName) %></td></tr>
        <tr><th>State registry</th><td><%= HttpUtility.HtmlEncode(GetItem.OrganizationName) %>, <%= HttpUtility.HtmlEncode(GetItem.Address1) %> <%= HttpUtility.HtmlEncode(GetItem.City) %></td></tr>
    </table>
    <div id="editor" style="display:none">
        <h2>Maintain</h2>
        <p><label>Revenue office <select id="revOffice"></select></label> <button type="button" onclick="saveField('revOffice', document.getElementById('revOffice').value)">Save</button></p>

    </div>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var recordKey = typeof pk !== 'undefined' ? pk : '<%= HttpUtility.JavaScriptStringEncode(GetItemDetails.TaxAgentReferenceNumber) %>';
        function saveField(name, value) {
            api('POST', rurl + '/viewAgent/editable', { Name: name, Pk: recordKey, Value: value }).then(function (r) {
                showMessage(null, r.StatusMessage, r.Status);
            });
        }
        fillSelect('revOffice', rv, 'Name', 'Value', typeof pv !== 'undefined' ? pv : -1);
        if (cr) document.getElementById('editor').style.display = '';
    </script>
</asp:Content>
