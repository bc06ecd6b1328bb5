/*
 * One filter kind, PayerType as 1. Zero names no filter value.
 */
namespace CyveNo.Core.Domain
{
    public enum MenuItemFilterTypeEnum
    {
        PayerType = 1,
    }
}
