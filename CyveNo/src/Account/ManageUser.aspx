<%@ Page Title="Manage Users" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ManageUser.aspx.cs" Inherits="CyveNo.Account.ManageUser" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Manage Users</h1>
    <table id="users" border="1"></table>
    <div id="actionForm">
        <h2>Action on picked users</h2>
        <p><label>User ids <input name="userIds" id="userIds" /></label>
           <label>Action <select id="actionType" data-num></select></label>
           <button type="button" onclick="userAction()">Apply</button></p>
    </div>
    <div id="userForm">
        <h2>Create / update a user</h2>
        <input type="hidden" name="UserId" id="UserId" value="0" data-num />
        <p><label>Transaction <select name="TransType" id="TransType" data-num><option value="1">Create</option><option value="2">Update</option></select></label></p>
        <p><label>First name <input name="FirstName" id="FirstName" /></label>
           <label>Last name <input name="LastName" id="LastName" /></label></p>
        <p><label>E-mail <input name="Email" id="Email" /></label>
           <label>Telephone <input name="Telephone" id="Telephone" /></label></p>
        <p><label>Role <select name="RoleId" id="RoleId" data-num onchange="loadAccess()"></select></label></p>
        <p><label>Revenue offices <select name="RevenueOffices" id="RevenueOffices" multiple data-num></select></label></p>
        <p><label>Access rights <select name="AccessRight" id="AccessRight" multiple data-num size="8"></select></label></p>
        <p><button type="button" onclick="saveUser()">Save</button></p>
    </div>
</asp:Content>
<asp:Content ID="Scripts" ContentPlaceHolderID="PageLevelScriptSection" runat="server">
    <script>
        function loadUsers() {
            grid('users', aurl + '/users', function (row) {
                return {
                    'Pick': function (r) { var f = document.getElementById('userIds'); f.value = f.value ? f.value + ',' + r.UserId : String(r.UserId); },
                    'Edit': function (r) {
                        ['UserId', 'FirstName', 'LastName', 'Email', 'Telephone', 'RoleId'].forEach(function (k) { document.getElementById(k).value = r[k]; });
                        document.getElementById('TransType').value = '2';
                        loadAccess();
                    }
                };
            });
        }
        function loadAccess() {
            var roleId = document.getElementById('RoleId').value;
            if (!roleId || roleId === '0') return;
            api('GET', aurl + '/users/userAccess' + qs({ roleId: roleId })).then(function (list) {
                fillSelect('AccessRight', list, 'Name', 'Key');
            });
        }
        function userAction() {
            var ids = document.getElementById('userIds').value.split(',').filter(function (x) { return x.trim(); }).map(Number);
            api('POST', aurl + '/users/action', ids, { ACT: document.getElementById("actionType").value }).then(function (r) {
                showMessage(null, r.StatusMessage, r.Status);
                document.getElementById('userIds').value = '';
                loadUsers();
            });
        }
        function saveUser() {
            postForm('userForm', aurl + '/users/createUpdateUser').then(loadUsers);
        }
        fillSelect("actionType", act);
        fillSelect('RoleId', [{ Name: '-Select Role-', Value: 0 }].concat(urt));
        fillSelect('RevenueOffices', rot);
        loadUsers();
    </script>
</asp:Content>
