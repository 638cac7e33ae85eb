using System;
using System.Drawing;

namespace TypeFlow {
    // One card of the guided tour. Target gives the rectangle to highlight in the owner's
    // client coordinates; null or an empty rectangle highlights nothing.
    internal class TourStep {
        public string Title;
        public string Body;
        public Func<Rectangle> Target;
    }
}
