<%@ Page Title="Assessments" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="View.aspx.cs" Inherits="CyveNo.Assessments.View" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1><%= HttpUtility.HtmlEncode(PageCaption ?? "Assessments") %></h1>
    <p><label>Tax year <select id="year" data-num onchange="loadAssessments()"></select></label></p>
    <table id="assessments" border="1"></table>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        function loadAssessments() {
            var periodId = Number(document.getElementById('year').value);
            grid('assessments', aurl + '/assessments' + qs({ filter: JSON.stringify(['PeriodId', '=', periodId]) }), function (row) { return { 'Notice': arsurl + encodeURIComponent(row.AssessmentNo), 'Summary': arssamurl + encodeURIComponent(row.PayerUtin) }; });
        }
        fillSelect('year', yrSr, 'Name', 'Value', id);
        loadAssessments();
    </script>
</asp:Content>
