<%@ Page Title="Assessments" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ViewAll.aspx.cs" Inherits="CyveNo.Assessments.ViewAll" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1><%= HttpUtility.HtmlEncode(PageCaption ?? "Assessments") %></h1>
    <p><label>Tax year <select id="year" data-num onchange="loadAssessments()"></select></label></p>
    <table id="assessments" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        function loadAssessments() {
            var periodId = Number(document.getElementById('year').value);
            grid('assessments', aurl + '/allAssessments' + qs({ filter: JSON.stringify(['PeriodId', '=', periodId]) }), null);
        }
        fillSelect('year', yrSr, 'Name', 'Value', id);
        loadAssessments();
    </script>
</asp:Content>
