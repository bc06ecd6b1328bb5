// Stand-in for MailBee.Global of the MailBee.NET library: holds the process-wide licence key. The stand-in
// only keeps the value; it checks no key.
namespace MailBee
{
    public static class Global
    {
        public static string LicenseKey { get; set; }
    }
}
