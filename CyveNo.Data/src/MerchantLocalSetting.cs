/*
 * Stores one merchant setting value as a string under a setting type code, referencing both the
 * merchant and the setting type.
 */
namespace CyveNo.Data
{
    public partial class MerchantLocalSetting
    {
        public int MerchantId { get; set; }
        public int SettingTypeCode { get; set; }
        public string Value { get; set; }

        public virtual Merchant Merchant { get; set; }
        public virtual MerchantLocalSettingType MerchantLocalSettingType { get; set; }
    }
}
