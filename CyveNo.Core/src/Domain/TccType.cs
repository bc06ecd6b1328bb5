/*
 * Kind of certificate a tax clearance validation result is for.
 */
namespace CyveNo.Core.Domain
{
    public enum TccType
    {
        ClearanceCertificate = 1
    }
}
