/*
 * Internal class with no members; it carries no data.
 */
namespace CyveNo.Core.Domain.Dto
{
    class ServiceInputDto
    {
    }
}
