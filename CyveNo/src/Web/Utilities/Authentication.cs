using CyveNo.Core.Domain;
using CyveNo.Data.Entity;

namespace CyveNo.Web.Utilities
{
    public static class Authentication
    {
        /// <summary>
        /// Checks a sign-in for the merchant (institution code): the merchant must be known, then the
        /// merchant's login rules decide (password, lockout, active, pending activation or reset).
        /// </summary>
        public static UserAuthStatus ValidateLogin(string username, string password, string institutionCode)
        {
            if (!EntityManager.IsMerchantValid(institutionCode))
                return UserAuthStatus.InvalidMerchantCode;

            using (var entityManager = new EntityManager(institutionCode))
            {
                return entityManager.ValidateUserLogin(username, password);
            }
        }
    }
}
