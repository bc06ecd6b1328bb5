<%@ Page Title="Assessment Notice" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="AssessmentNotice.aspx.cs" Inherits="CyveNo.Reports.Notice.AssessmentNotice" %>
<%@ Register TagPrefix="telerik" Assembly="Telerik.ReportViewer.Html5.WebForms" Namespace="Telerik.ReportViewer.Html5.WebForms" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Assessment Notice</h1>
    <asp:PlaceHolder ID="phReportViewer" runat="server">
        <telerik:ReportViewer ID="reportViewer1" runat="server" Width="100%" Height="900px" />
    </asp:PlaceHolder>
</asp:Content>
