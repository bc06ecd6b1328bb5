<%@ Page Title="Registration" Language="C#" AutoEventWireup="true" CodeBehind="RegistrationRedirect.cs" Inherits="CyveNo.Registration.RegistrationRedirect" %>
<!DOCTYPE html>
<html lang="en">
<head runat="server">
    <meta charset="utf-8" />
    <title>Registration</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="msg" class="msg"></div>
        <p>Opening the registration portal&hellip;</p>
    </form>
</body>
</html>
