/*
 * The meta part of an answer from the tax administration services (Response.Meta): the outcome
 * and the server's message.
 */
namespace CyveNo.Core.Domain
{
    public class ResponseMeta
    {
        public ResponseStatus RetStatus { get; set; }
        public string ServerMsg { get; set; }
    }

    public enum ResponseStatus
    {
        Success = 1
    }
}
