<%@ Page Title="Assessment Notice" Language="C#" AutoEventWireup="true" CodeBehind="AssessmentNoticePage.aspx.cs" Inherits="CyveNo.Reports.Notice.AssessmentNoticePage" %>
<%@ Register TagPrefix="telerik" Assembly="Telerik.ReportViewer.Html5.WebForms" Namespace="Telerik.ReportViewer.Html5.WebForms" %>
<!DOCTYPE html>
<html lang="en">
<head runat="server">
    <meta charset="utf-8" />
    <title>Assessment Notice</title>
    <link id="commonCss" runat="server" rel="stylesheet" href="~/dist/ReportViewer/styles/telerikReportViewer.css" />
    <link id="skinCss" runat="server" rel="stylesheet" href="~/dist/ReportViewer/styles/telerikReportViewer-skin.css" />
</head>
<body>
    <asp:PlaceHolder runat="server"><script src="<%= ResolveUrl("~/Scripts/cyveno.js") %>"></script></asp:PlaceHolder>
    <form id="form1" runat="server">
        <div id="msg" class="msg"></div>
        <asp:PlaceHolder ID="phReportViewer" runat="server">
            <telerik:ReportViewer ID="reportViewer1" runat="server" Width="100%" Height="900px" />
        </asp:PlaceHolder>
    </form>
</body>
</html>
