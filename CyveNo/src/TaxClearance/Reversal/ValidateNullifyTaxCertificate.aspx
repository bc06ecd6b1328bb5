<%@ Page Title="TCC Reversal" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ValidateNullifyTaxCertificate.aspx.cs" Inherits="CyveNo.TaxClearance.Reversal.ValidateNullifyTaxCertificate" %>
<%@ Register Src="~/TaxClearance/Reversal/TccReversal.ascx" TagPrefix="cyv" TagName="TccReversal" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Nullify Tax Clearance Certificates</h1>
    <cyv:TccReversal ID="TccReversal" runat="server" IsApproval='<%# IsApproval %>' MerchantCode='<%# _merchantCode %>' ServiceUser='<%# GetServiceUserInfoObject %>' />
</asp:Content>
