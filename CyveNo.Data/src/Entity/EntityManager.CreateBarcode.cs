/*
 * Obtains a QR image URL for a payer identifier by posting it to the QR encoding route of the
 * server set as the payer registration service setting.
 */
using System.Net.Http;
using GalriNo.Extensions;
using GalriNo.WebApi.Clients;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager
    {
        /// <summary>
        /// Returns an empty string when payerUtin is null or empty, and no request is sent in that
        /// case.
        /// </summary>
        private string GetPayerDetailsFromPayerRegService(string payerUtin)
        {
            var result = string.Empty;
            var apiRoute = "api/v1/QrCoder/encode-string";
            var apiServer = GetMerchantLocalSettingValue(MerchantLocalSettingEnum.PayerRegistrationService).EnsureEndsWith('/');

            if (!string.IsNullOrEmpty(payerUtin))
            {
                BarCodeRequest request = new BarCodeRequest()
                {
                    rawString = $"{payerUtin}"
                };

                var response = new MiHttpServiceWrapper(apiServer)
                    .PostToRemoteService<BarCodeRequest>(
                    apiUri: apiRoute,
                    model: request);

                // A non-success status throws here, so failures reach the caller as exceptions
                // rather than as an empty result.
                response.EnsureSuccessStatusCode();
                // Blocks on the asynchronous read through Result before taking the image URL from
                // the response data.
                var responseData = response.Content.ReadAsAsync<BarcodeResponse>().Result;
                result =  responseData.data.qrImageUrl;

            }

            
            return result;
        }

    }

}
