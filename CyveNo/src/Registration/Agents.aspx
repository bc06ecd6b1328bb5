<%@ Page Title="Tax Agents" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Agents.aspx.cs" Inherits="CyveNo.Registration.Agents" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1><%= HttpUtility.HtmlEncode(PageCaption) %></h1>
    <% if (CanRegister) { %>
    <p><a href="<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.NewAgentPopUp) %>">Register a new tax agent</a></p>
    <% } %>
    <table id="agents" border="1"></table>
    <h2>Employees of <span id="agentName"></span></h2>
    <table id="agentPayers" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        var viewUrl = '<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.ViewAgent) %>/';
        grid('agents', rurl + '/agentList' + qs({ isActiveOnly: typeof ia === 'undefined' || ia === 1 }), function (row) {
            return {
                'View': viewUrl + encodeURIComponent(row.TaxAgentReferenceNumber),
                'Employees': function (r) {
                    document.getElementById('agentName').textContent = r.TaxAgentName;
                    grid('agentPayers', rurl + '/agent/payers' + qs({ referenceNumber: r.TaxAgentReferenceNumber }));
                }
            };
        });
    </script>
</asp:Content>
