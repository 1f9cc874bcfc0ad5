/*
 * A three-value operation code: None is 0, Add is 1 and Sub is 2.
 */
using System.Runtime.CompilerServices;
using LuaInterface;

namespace LuaInterface
{
    public enum EventOp
    {
        None,
        Add,
        Sub,
    }
}
