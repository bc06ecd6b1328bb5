namespace CyveNo.Core.Domain.Interfaces
{
    /// <summary>
    /// Marks a page that self-service users (payers and agents) open as well as staff.
    /// </summary>
    public interface ISelfService
    {
    }
}
