/*
 * Four dependency kinds numbered 1 to 4. Zero matches none of them.
 */
namespace CyveNo.Core.Domain
{
    public enum DependencyNatureEnum
    {
        WidowedSelf = 1,
        WidowedSpouse = 2,
        Incapacitated = 3,
        Others = 4,
    }
}
