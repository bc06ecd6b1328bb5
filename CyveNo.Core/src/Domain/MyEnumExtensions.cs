/*
 * Uses reflection to return the DescriptionAttribute text on the enum field that matches a MyEnum
 * value, or an empty string when there is none.
 */
using System.ComponentModel;
using System.Reflection;

namespace CyveNo.Core.Domain
{
    public static class MyEnumExtensions
    {
        public static string ToDescriptionString(this MyEnum val)
        {
            // A value with no named field, such as an out-of-range cast, makes GetField return
            // null and this line throw.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])val.GetType().GetField(val.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : string.Empty;
        }
    }
}
