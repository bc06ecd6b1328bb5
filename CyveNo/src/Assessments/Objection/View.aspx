<%@ Page Title="Objections" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="View.aspx.cs" Inherits="CyveNo.Assessments.Objection.View" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Assessment Objections</h1>
    <table id="objections" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        grid('objections', '<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.AssessmentServiceUrl) %>/objection/view');
    </script>
</asp:Content>
