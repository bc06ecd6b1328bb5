/*
 * Sends text to one number for a merchant code, returning a SmsMessageClass.
 */
using GalriNo.Utilities;

namespace CyveNo.Core.Sms
{
    public interface ISmsSender
    {
        SmsMessageClass SendSmsAsync(string number, string merchantCode, string message);
    }
}
