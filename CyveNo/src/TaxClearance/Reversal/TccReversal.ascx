<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="TccReversal.ascx.cs" Inherits="CyveNo.TaxClearance.Reversal.TccReversal" %>
<h2>Reversal requests awaiting <%= IsApproval ? "approval" : "validation" %></h2>
<table id="tccReversals" border="1"></table>
<div id="tccReversalForm">
    <p><label>TCC number <input name="TccNo" id="tccReversalTccNo" readonly /></label>
       <label>Payer reference number <input name="TaxPayerReferenceNumber" id="tccReversalPayer" readonly /></label></p>
    <p><label>Decision <select name="ApprovalStatus"><option value="true"><%= IsApproval ? "Approve" : "Validate" %> the reversal</option><option value="false">Refuse</option></select></label></p>
    <p><label>Comments <textarea name="ApprovalComments"></textarea></label></p>
    <p><button type="button" onclick="tccReversalSubmit()">Submit</button></p>
</div>
<script>
    var mc = <%= ToJson(MerchantCode) %>, sui = <%= ToJson(ServiceUser) %>;
    var tccUrl = '<%= TccServiceUrl %>';
    function tccReversalLoad() {
        grid('tccReversals', tccUrl + '/certificates/reversal/view' + qs({ ty: <%= IsApproval ? "true" : "false" %> }), function () {
            return {
                'Pick': function (r) {
                    document.getElementById('tccReversalTccNo').value = r.TccNo;
                    document.getElementById('tccReversalPayer').value = r.TaxPayerReferenceNumber;
                }
            };
        });
    }
    function tccReversalSubmit() {
        postForm('tccReversalForm', tccUrl + '/certificates/reversal', function (f) {
            f.ApprovedBy = sui.Fullname + ' <' + sui.Username + '>';
            f.AppUserRoleEnum = '<%= UserRole %>';
            return f;
        }).then(tccReversalLoad);
    }
    tccReversalLoad();
</script>
