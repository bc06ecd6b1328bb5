/*
 * One labelled row of an assessment grid: a text value for each of three years, an editable flag,
 * an editor type and an optional classification id.
 */
using CyveNo.Core.Extensions;

using GalriNo.Extensions;

namespace CyveNo.Core.Domain
{
	public class AssessmentDisplayItem
	{
		public AssessmentDisplayItem()
		{
		}

		public string ItemName { get; set; }

		public string Year1 { get; set; }
		public string Year2 { get; set; }
		public string Year3 { get; set; }

		public bool IsEditable { get; set; }

		public AssessmentEditorType EditorType { get; set; }

		public int? ClassifyId { get; set; }
	}
}
