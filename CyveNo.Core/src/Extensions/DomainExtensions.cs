/*
 * Maps signed-in user settings to a ServiceUserInfo, then maps that to the criteria used for payer
 * searches, carrying the office, user type and reference fields along each step.
 */
using GalriNo.Utilities;
using System.Web;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;

namespace CyveNo.Core.Extensions
{
    public static class DomainExtensions
    {
        /// <summary>
        /// A null settings object gives null rather than an exception, so callers chaining into
        /// MapToPayerSearchInput must check for it first.
        /// </summary>
        public static ServiceUserInfo MapToServiceUserInfo(this UserSettings userSettings)
        {
            if (userSettings == null)
            {
                return null;
            }

            var serviceUserInfo = new ServiceUserInfo
            {
                UserId = userSettings.UserId,
                Username = userSettings.Username,
                RevenueOffices = userSettings.RevenueOffices,
                ReferenceNumber = userSettings.ReferenceNumber,
                IsSelfServiceUser = userSettings.IsSelfServiceUser,
                UserType = userSettings.UserType,
                Fullname= userSettings.Fullname,
            };
            
            return serviceUserInfo;
        }
        
        /// <summary>
        /// Has no null guard, so calling it on a null ServiceUserInfo throws
        /// NullReferenceException; payerWithUtinOnly defaults to true.
        /// </summary>
        public static PayerSearchInput MapToPayerSearchInput(this ServiceUserInfo serviceUserInfo, bool payerWithUtinOnly = true)
        {
            var payerSearchInput = new PayerSearchInput
            {
                PayerWithUtinOnly = payerWithUtinOnly,
                RevenueOffices = serviceUserInfo.RevenueOffices,
                UserType = serviceUserInfo.UserType,
                IsSelfServiceUser = serviceUserInfo.IsSelfServiceUser,
                ReferenceNumber = serviceUserInfo.ReferenceNumber
            };
            return payerSearchInput;
        }
    }

}
