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
	}
}
