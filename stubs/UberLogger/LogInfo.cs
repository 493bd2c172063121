// Stand-in for UberLogger's LogInfo (the log entry the UberLogger package hands to each
// UberLogger.ILogger). The checkout's UberLogger.cs names it only as the parameter type of
// ILogger.Log and reads none of its members, so the stand-in holds none.
namespace UberLogger
{
    public class LogInfo
    {
    }
}
