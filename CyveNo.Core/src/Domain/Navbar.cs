/*
 * A navigation menu entry with its order, parent link, category, role and payer type.
 * ItemNotifyType is cast to MenuItemNotifyTypeEnum on each read.
 */
using CyveNo.Core.Extensions;

using GalriNo.Extensions;

namespace CyveNo.Core.Domain
{
	public class Navbar
	{
		public int Order { get; set; }
		public int Id { get; set; }
		public string Caption { get; set; }
		public string Url { get; set; }
		public string ImageClass { get; set; }
		public string Activeli { get; set; }
		public bool Status { get; set; }
		public int ParentId { get; set; }
		public bool IsParent { get; set; }
		public int CategoryId { get; set; }
		public string CategoryName { get; set; }
		public string UserRole { get; set; }
		public int PayerType { get; set; }
		public int ItemNotifyType { get; set; }
		public MenuItemNotifyTypeEnum GetMenuItemNotifyTypeEnum => (MenuItemNotifyTypeEnum)ItemNotifyType;
	}
}
