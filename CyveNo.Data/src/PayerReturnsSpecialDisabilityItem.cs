/*
 * Carries only a long id, with no other data or references.
 */
namespace CyveNo.Data
{
    public partial class PayerReturnsSpecialDisabilityItem
    {
        public long SpecialDisabilityItemId { get; set; }
    }
}
