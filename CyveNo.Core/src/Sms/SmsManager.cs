/*
 * Sends an SMS by calling a remote gateway chosen by merchant code, and reports the gateway's
 * status code and message. SmsService checks that phone, message and merchant code are present,
 * then delegates to the injected ISmsSender. The send is skipped when the check fails, and the
 * caller gets an empty result. A send counts as successful only when the returned StatusCode is
 * exactly "1701".
 */
namespace CyveNo.Core.Sms
{
    public class AuthMessageSender : ISmsSender
    {
        #region ISmsSender Members

        /// <summary>
        /// Despite its name, this method returns only when the gateway has answered. Two of the
        /// three branches block on .Result.
        /// </summary>
        public SmsMessageClass SendSmsAsync(string number, string merchantCode, string message)
        {
            try
            {
                //The send function through GalriNo
                var param = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Phone", number },
                    { "MerchantCode", merchantCode },
                    { "Message", message }
                };
                SmsMessageClass result;
                // OGSS and DTSS each select their own host, and every other code, including null,
                // goes to the third host. All three use the same path and the same Phone,
                // MerchantCode and Message parameters.
                if (merchantCode == "OGSS")
                {
                    result = new GalriNo.WebApi.Clients.MiHttpServiceWrapper("http://www.site.revenue-one.example/")
                        .GetRemoteService<SmsMessageClass>("CyveNoSMS/api/GetSMS/", param);
                }
                else if (merchantCode == "DTSS")
                {
                    result = new GalriNo.WebApi.Clients.MiHttpServiceWrapper("http://www.site.revenue-two.example/")
                        .GetRemoteServiceAsync<SmsMessageClass>("CyveNoSMS/api/GetSMS/", param).Result;
                }
                else
                {
                    result = new GalriNo.WebApi.Clients.MiHttpServiceWrapper("http://www.site.revenue-three.example/")
                        .GetRemoteServiceAsync<SmsMessageClass>("CyveNoSMS/api/GetSMS/", param).Result;
                }

                return result;
            }
            catch (System.Exception exp)
            {
                // Any failure is written to the console and returns an empty result whose null
                // StatusCode makes IsSuccessful false.
                SmsMessageClass result = new SmsMessageClass();
                System.Console.WriteLine(exp);
                return result;
            }
            
        }

        #endregion ISmsSender Members
    }
    public class SmsContent
    {
        public string PayerUtin { get; set; }
        public string PayerName { get; set; }
        public string Phone { get; set; }
        public string MerchantCode { get; set; }
        public string Message { get; set; }
    }
    public class SmsMessageClass
    {
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
        /// <summary>
        /// A null StatusCode or any value other than "1701" counts as a failure.
        /// </summary>
        public bool IsSuccessful => StatusCode == "1701";
    }

    public class SmsService : ISmsmanager
    {
        private readonly ISmsSender _smsSender;

        //-- Dependency Injection hare
        public SmsService(ISmsSender smsSender)
        {
            _smsSender = smsSender;
        }
        public SmsMessageClass PostSmsParameter(SmsContent smsParameter)
        {
            SmsMessageClass response = new SmsMessageClass();
            // Phone is checked only against "", so a null phone still reaches the sender. Message
            // and merchant code must be non-empty, or the empty default response is returned.
            if (smsParameter.Phone != "" && !string.IsNullOrEmpty(smsParameter.Message) && !string.IsNullOrEmpty(smsParameter.MerchantCode))
            {
                response = _smsSender.SendSmsAsync(smsParameter.Phone, smsParameter.MerchantCode, smsParameter.Message);
            }
            return response;
        }
        public SmsMessageClass PostSmsParameter(string Phone, string merchantCode, string message)
        {
            SmsMessageClass response = new SmsMessageClass();
            // This follows the same rules as the SmsContent overload.
            if (Phone != "" && !string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(merchantCode))
            {
                response = _smsSender.SendSmsAsync(Phone, merchantCode, message);
            }
            return response;
        }
    }
}
