/*
 * High-net-worth register requests: what is asked (RequestType) and the step (ProcessType), as the
 * register page sends them (Create 1, Update 2; Request 1, Process 2). Zero is a request type not given.
 */
namespace CyveNo.Core.Domain
{
    public enum HighNetWorthRequestType
    {
        Undefined = 0,
        Create = 1,
        Update = 2,
    }

    public enum HighNetWorthRequestProcessType
    {
        Request = 1,
        Process = 2,
    }
}
