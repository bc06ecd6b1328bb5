namespace CyveNo.Data
{
    /// <summary>Income source figures of one assessment, as the assessment notice needs them.</summary>
    public class AssessmentIncomeSource
    {
        public long AssessmentId { get; set; }
        public int AssessmentTypeId { get; set; }
        public decimal GrossIncome { get; set; }
        public decimal TotalReliefs { get; set; }
        public decimal TaxableIncome { get; set; }
        public decimal TaxOnAssessment { get; set; }
        public bool IsApproved { get; set; }
    }
}
