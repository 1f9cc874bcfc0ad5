/*
 * A static drag gate: CanDrag returns whatever the checker delegate returns, so checker must be
 * assigned before any call.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace ixteria
{
    /// <summary>
    /// Island drag behaviour.
    /// </summary>
    public class IslandDragBehaviour
    {
        public delegate bool CheckerDelegate();

        public static CheckerDelegate checker;

        public IslandDragBehaviour()
        {

        }

        public static bool CanDrag()
        {
            return checker();
        }

    }
}
