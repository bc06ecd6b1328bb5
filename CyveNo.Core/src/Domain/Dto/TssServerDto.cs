/*
 * Holds a single base URL string that callers set and read.
 */
namespace CyveNo.Core.Domain.Dto
{
	public class TssServerDto
	{
		public string BaseUrl { get; set; }
	}
}
