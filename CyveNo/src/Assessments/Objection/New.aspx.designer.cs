namespace CyveNo.Assessments.Objection
{
    public partial class New
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divShowDescription;
    }
}
