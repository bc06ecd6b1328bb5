/*
 * Sends IEmailContent messages; the second overload also takes a template file path and a model.
 */
namespace CyveNo.Core.Mail
{
    public interface IMailService
    {
        void Send<TEntity>(TEntity emailConent) where TEntity : IEmailContent;

        void Send<TEntity, TModel>(TEntity emailConent, string templateFilePath, TModel model) where TEntity : IEmailContent;
    }
}
