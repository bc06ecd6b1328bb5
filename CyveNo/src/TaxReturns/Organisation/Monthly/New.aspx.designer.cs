namespace CyveNo.TaxReturns.Organisation.Monthly
{
    public partial class New
    {
        protected global::System.Web.UI.WebControls.Button btnFinish;

        protected global::System.Web.UI.WebControls.HiddenField hfSelectedAgent;

        protected global::System.Web.UI.WebControls.HiddenField hfPeriod;

        protected global::System.Web.UI.WebControls.HiddenField hfSelectedAgentUtin;
    }
}
