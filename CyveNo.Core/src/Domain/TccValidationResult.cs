/*
 * Outcome of one validation check, with assessment, message code and reason details. Requirement
 * renders TccRequirement through ToDisplayName on each read.
 */
using GalriNo.Extensions;

namespace CyveNo.Core.Domain
{
	public class TccValidationResult
	{
		public bool Status { get; set; }
		public string StatusMessage { get; set; }
		public TccValidationRequirement TccRequirement { get; set; }
		public string Requirement => TccRequirement.ToDisplayName();
		public string ItemUrl { get; set; }

		public string AssessmentNo { get; set; }
		public int AssessmentYear { get; set; }
		public int MessageCode { get; set; }
		public string Reason { get; set; }
		public TccType TccType { get; set; }
		public bool Validated { get; set; }
	}
}
