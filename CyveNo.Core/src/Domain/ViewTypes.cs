/*
 * Holds two string constants, used as ViewTypes.View1 and ViewTypes.View2 without an instance.
 */
namespace CyveNo.Core.Domain
{
    public struct ViewTypes
    {
        public const string View1 = "viewadmin@mail.example";
        public const string View2 = "another string";
    }
}
