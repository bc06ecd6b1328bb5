/*
 * Two values, V1 and V2, each with a Description attribute string.
 */
namespace CyveNo.Core.Domain
{
    using System.ComponentModel;

    public enum MyEnum
    {
        [Description("admin@mail.example")]
        V1 = 1,
        [Description("String 2")]
        V2 = 2
    }
}
