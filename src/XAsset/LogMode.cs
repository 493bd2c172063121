/*
 * Two logging modes; All, at value zero, is the default.
 */
namespace XAsset
{
    public enum LogMode
    {
        All,
        JustErrors,
    }
}
