/*
 * Describes a kind of local merchant setting by an int code and a name, and gathers the
 * MerchantLocalSetting rows of that kind.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class MerchantLocalSettingType
    {
        public MerchantLocalSettingType()
        {
            this.MerchantLocalSettings = new HashSet<MerchantLocalSetting>();
        }

        public int SettingTypeCode { get; set; }
        public string SettingTypeName { get; set; }

        public virtual ICollection<MerchantLocalSetting> MerchantLocalSettings { get; set; }
    }
}
