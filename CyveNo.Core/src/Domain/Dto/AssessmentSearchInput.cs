/*
 * Assessment search filter: office ids, reference number, and self-service and revised-assessment
 * flags.
 */
namespace CyveNo.Core.Domain.Dto
{
	public class AssessmentSearchInput:BaseInput
	{
		public string ReferenceNumber { get; set; }
		public bool IsSelfServiceUser { get; set; }
		
		public bool IncludeRevisedAssessment { get; set; }
	}
}
