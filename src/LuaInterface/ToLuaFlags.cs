/*
 * Integer flag constants on distinct bits, 1 and 2, so they combine.
 */
using LuaInterface;

namespace LuaInterface
{
    public static class ToLuaFlags
    {
        public const int INDEX_ERROR = 1;
        public const int USE_INT64 = 2;
    }
}
