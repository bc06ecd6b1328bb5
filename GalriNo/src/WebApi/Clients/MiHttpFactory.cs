/*
 * Each call returns a new wrapper bound to the given base URL.
 */
namespace GalriNo.WebApi.Clients
{
    public static class MiHttpFactory
    {
        public static MiHttpServiceWrapper GetMiHttpWrapper(string baseUrl)
        {
            return new MiHttpServiceWrapper(baseUrl);
        }
    }
}
