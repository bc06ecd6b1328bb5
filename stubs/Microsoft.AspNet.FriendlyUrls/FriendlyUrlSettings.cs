// Stand-in for Microsoft.AspNet.FriendlyUrls: the settings passed to EnableFriendlyUrls.
namespace Microsoft.AspNet.FriendlyUrls
{
    public enum RedirectMode
    {
        Off
    }

    public class FriendlyUrlSettings
    {
        public RedirectMode AutoRedirectMode { get; set; }
    }
}
