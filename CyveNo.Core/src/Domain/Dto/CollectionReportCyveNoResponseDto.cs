/*
 * Wraps a list of collection report payments with a nullable total count.
 */
using System.Collections.Generic;

namespace CyveNo.Core.Domain.Dto
{
    public class CollectionReportCyveNoResponseDto
    {
        public long? TotalCount { get; set; }
        public List<CollectionReportDto> ResponseObject { get; set; }
    }
}
