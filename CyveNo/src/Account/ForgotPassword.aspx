<%@ Page Title="Forgot Password" Language="C#" AutoEventWireup="true" CodeBehind="ForgotPassword.aspx.cs" Inherits="CyveNo.Account.ForgotPassword" %>
<!DOCTYPE html>
<html lang="en">
<head runat="server">
    <meta charset="utf-8" />
    <title>Forgot Password</title>
</head>
<body>
    <asp:PlaceHolder runat="server"><script src="<%= ResolveUrl("~/Scripts/cyveno.js") %>"></script></asp:PlaceHolder>
    <form id="form1" runat="server">
        <h1>Forgot Password</h1>
        <div id="msg" class="msg"></div>
        <asp:PlaceHolder ID="phPage" runat="server" Visible="false">
            <p><label>E-mail <asp:TextBox ID="txtEmail" runat="server" /></label></p>
            <p><asp:Button ID="btnUserActivation" runat="server" Text="Send reset link" OnClick="ProcessRequest" /></p>
        </asp:PlaceHolder>
        <asp:PlaceHolder ID="phPageSuccessful" runat="server" Visible="false">
            <p><%= HttpUtility.HtmlEncode(ResponseMessage) %></p>
        </asp:PlaceHolder>
        <p><a href="<%= ResolveUrl("~/Account/Login") %>">Back to sign in</a></p>
    </form>
</body>
</html>
