using System;
using System.Windows.Forms;

namespace TypeFlow {
    // One shared frame clock for everything that animates.
    internal static class Anim {
        public const float Dt = 1f / 60f;                  // seconds per frame
        public static event EventHandler Frame;

        private static readonly Timer timer = new Timer();

        static Anim() {
            timer.Interval = (int)(Dt * 1000);
            timer.Tick += delegate { EventHandler h = Frame; if (h != null) h(null, EventArgs.Empty); };
            timer.Start();
        }

        // Moves value toward goal, covering the same share of the distance per second at any
        // frame rate, and snaps once close. Returns whether the value changed.
        public static bool Approach(ref float value, float goal, float speed) {
            if (value == goal) return false;
            float d = goal - value;
            if (Math.Abs(d) < 0.01f) value = goal;
            else value += d * (1f - (float)Math.Exp(-speed * Dt));
            return true;
        }

        public static float EaseOut(float t) {
            float u = 1f - t;
            return 1f - u * u * u;
        }
    }
}
