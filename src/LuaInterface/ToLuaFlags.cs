/*
 * Integer constants 1 and 2, which are distinct bits that can be combined with bitwise OR.
 */
using UnityEngine;

namespace LuaInterface
{
    public static class ToLuaFlags
    {
        public const int INDEX_ERROR = 1;
        public const int USE_INT64 = 2;
    }    
}
