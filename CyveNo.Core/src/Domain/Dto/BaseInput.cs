/*
 * Base for search inputs, carrying revenue office ids; the list starts null.
 */
using System.Collections.Generic;

namespace CyveNo.Core.Domain.Dto
{
	public class BaseInput
	{
		public List<long> RevenueOffices { get; set; }
	}
}
