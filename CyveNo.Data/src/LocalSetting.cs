/*
 * One optional yes/no setting of a merchant, keyed by MerchantId and EnumId.
 */
using System;

namespace CyveNo.Data
{
    public partial class LocalSetting
    {
        public int MerchantId { get; set; }
        public long EnumId { get; set; }
        public Nullable<bool> BoolValue { get; set; }
    }
}
