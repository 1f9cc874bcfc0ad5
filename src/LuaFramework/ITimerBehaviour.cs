/*
 * A contract with one parameterless method, TimerUpdate, for implementers.
 */
using UnityEngine;

namespace LuaFramework
{
    public interface ITimerBehaviour
    {
        void TimerUpdate();
    }
}
