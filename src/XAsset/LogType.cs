/*
 * Three log levels, Info through Error, numbered implicitly from zero.
 */
namespace XAsset
{
    public enum LogType
    {
        Info,
        Warning,
        Error
    }
}
