/*
 * Three lookup categories numbered 1 to 3. Zero matches none of them.
 */
namespace CyveNo.Core.Domain
{
    public enum GenericLookupTypeEnum
    {
        RelativeDependencyNature = 1,
        NatureOfDisability = 2,
        SpecialEquipment = 3,

        Relationship = RelativeDependencyNature,
        Relation = RelativeDependencyNature,
    }
}
