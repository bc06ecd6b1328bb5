namespace CyveNo.Account
{
    public partial class Profile
    {
        protected global::System.Web.UI.WebControls.Repeater rpRevenueOffices;
    }
}
