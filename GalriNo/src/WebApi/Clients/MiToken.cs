namespace GalriNo.WebApi.Clients
{
    /// <summary>The bearer token a <see cref="MiHttpServiceWrapper"/> sends; <see cref="Empty"/> sends none.</summary>
    public class MiToken
    {
        public static MiToken Empty => new MiToken();

        public string AccessToken { get; set; }
    }
}
