/*
 * Holds short string codes as constants in plain classes rather than enums, so values compare as
 * strings; for example RegMode.SelfService equals "SS".
 */
namespace CyveNo.Core.Domain
{
    public class RegMode
    {
        public const string SelfService = "SS";
        public const string TaxOffice = "TO";
    }
    public class UserClassTypeEnum
    {
        public const string Organisation = "O";
        public const string Individual = "I";
        public const string NoTaxPayer = "T";
    }
    public class TssSmsMerchantCode
    {
        public const string Valmefen = "OGSS";
        public const string Delta = "DTSS";
        public const string Zenvelia = "OYSS";
    }
}
