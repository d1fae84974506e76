// Stand-in for DOTween (DG.Tweening): only DOVirtual.DelayedCall, run by the host's frames. As DOTween's
// default for it, the delay ignores Time.timeScale.
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public static class DOVirtual
    {
        static readonly List<(float due, TweenCallback callback)> calls = new List<(float, TweenCallback)>();
        static float now;

        public static void DelayedCall(float delay, TweenCallback callback) => calls.Add((now + delay, callback));

        internal static void Step(float seconds)
        {
            now += seconds;
            foreach (var call in calls.Where(c => c.due <= now + 1e-4f).OrderBy(c => c.due).ToList())
            {
                calls.Remove(call);
                call.callback();
            }
        }

        internal static void Clear()
        {
            calls.Clear();
            now = 0;
        }
    }
}
