// Stand-in for the Pixelplacement tween library (engine stand-in: every tween jumps to its end state at once).
using System;
using UnityEngine;

namespace Pixelplacement
{
    public partial class Tween
    {
        public enum LoopType { None, Loop, PingPong }
        public static AnimationCurve EaseOut = new AnimationCurve();

        public static void Position(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null,
            LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null)
        {
            startCallback?.Invoke();
            target.position = endValue;
            completeCallback?.Invoke();
        }

        // A shake ends where it started.
        public static void Shake(Transform target, Vector3 initialPosition, Vector3 intensity, float duration, float delay, LoopType loop = LoopType.None)
            => target.localPosition = initialPosition;
    }
}
