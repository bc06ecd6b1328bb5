/*
 * Sends an SMS described by a SmsContent and returns a SmsMessageClass.
 */
using GalriNo.Utilities;

namespace CyveNo.Core.Sms
{
    public interface ISmsmanager
    {
        SmsMessageClass PostSmsParameter(SmsContent smsParameter);
    }
}
