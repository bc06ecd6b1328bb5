<%@ Page Title="Localise" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="LocalisePayers.aspx.cs" Inherits="CyveNo.Registration.Payer.LocalisePayers" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1><%= HttpUtility.HtmlEncode(PageCaption) %></h1>
    <p><a id="registryLink" href="#">State registry list</a>
       <% if (CanRegister) { %> | <a href="<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.NewPayerPopUp) %>">Register a new record</a><% } %></p>
    <div id="localiseForm">
        <p><label>UTIN <input name="PayerUtin" /></label>
           <label>Revenue office <select name="RevenueOffice" id="RevenueOffice" data-num></select></label>
           <button type="button" onclick="localise()">Localise</button></p>
    </div>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        function localise() {
            postForm('localiseForm', rurl + '/localise/payers', function (f) { return [f]; });
        }
        document.getElementById('registryLink').href = rsurl;
        fillSelect('RevenueOffice', rv);
    </script>
</asp:Content>
