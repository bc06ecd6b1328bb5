namespace CyveNo.Assessments.Objection
{
    public partial class ValidateDetails
    {
        protected global::System.Web.UI.WebControls.Repeater rptObjectionDetails;
    }
}
