<%@ Page Title="Change Password" Language="C#" AutoEventWireup="true" CodeBehind="ChangePassword.aspx.cs" Inherits="CyveNo.Account.ChangePassword" %>
<!DOCTYPE html>
<html lang="en">
<head runat="server">
    <meta charset="utf-8" />
    <title>Change Password</title>
</head>
<body>
    <asp:PlaceHolder runat="server"><script src="<%= ResolveUrl("~/Scripts/cyveno.js") %>"></script></asp:PlaceHolder>
    <form id="form1" runat="server">
        <div id="msg" class="msg"></div>
        <asp:PlaceHolder ID="phPage" runat="server" Visible="false">
            <h1><%= HttpUtility.HtmlEncode(GetTitle ?? "Change Password") %></h1>
            <p><%= HttpUtility.HtmlEncode(GetItem != null ? GetItem.Fullname + " (" + GetItem.EmailAddress + ")" : "") %></p>
            <asp:PlaceHolder ID="phShowCurrentPassword" runat="server">
                <p><label>Current password <asp:TextBox ID="txtCurrentPassword" runat="server" TextMode="Password" /></label></p>
            </asp:PlaceHolder>
            <p><label>New password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></label></p>
            <p><label>Confirm password <asp:TextBox ID="txtPassword2" runat="server" TextMode="Password" /></label></p>
            <p><asp:Button ID="btnUserActivation" runat="server" Text="Save" OnClick="ProcessChangePassword" /></p>
        </asp:PlaceHolder>
        <asp:PlaceHolder ID="phPageSuccessful" runat="server" Visible="false">
            <h1>Password changed</h1>
            <p><%= HttpUtility.HtmlEncode(ResponseMessage) %></p>
            <p><a href="<%= ResolveUrl("~/Account/Login") %>">Sign in</a></p>
        </asp:PlaceHolder>
    </form>
</body>
</html>
