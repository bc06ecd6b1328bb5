namespace CyveNo.Web
{
    /// <summary>
    /// Marks the pages that confirm a completed transaction.
    /// </summary>
    public interface IConfirmationPage
    {
    }
}
