// Stand-in for Westwind.Web.JsonSerializers: the application-wide choice of JSON parser. The application sets
// it to Json.NET (Newtonsoft.Json), which is the serializer it uses everywhere; nothing else here is called.
namespace Westwind.Web.JsonSerializers
{
    public enum SupportedJsonParserTypes
    {
        JsonNet
    }

    public class JSONSerializer
    {
        public static SupportedJsonParserTypes DefaultJsonParserType { get; set; } = SupportedJsonParserTypes.JsonNet;
    }
}
