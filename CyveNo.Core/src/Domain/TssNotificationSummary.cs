/*
 * Count of notifications of one type for a single user.
 */
using CyveNo.Core.Extensions;

namespace CyveNo.Core.Domain
{
	public class TssNotificationSummary
	{
		public int RecordCount { get; set; }
		public long UserId { get; set; }
		public TssNotificationTypeEnum NotificationType { get; set; }
	}
}
