/*
 * Extends NameValue with a second value; the non-generic form makes both strings.
 */
namespace CyveNo.Core.Domain
{
    public class NameValueCustom<TValue, TValue2> : GalriNo.Utilities.NameValue<TValue>
    {
        public TValue2 Value2 { get; set; }
    }

    public class NameValueCustom : NameValueCustom<string, string>
    {
    }
}
