using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace TypeFlow.Tests
{
    public class ThumbnailTests : IDisposable
    {
        // Test-only export of the DWM stand-in (stubs/dwmapi.c).
        [DllImport("dwmapi.dll")] private static extern int DwmStubLastProperties(out IntPtr thumb, int[] values);

        private readonly Form host = Window(0, 0, 320, 240), source = Window(400, 100, 600, 400);

        // Borderless, so the client area is the whole window.
        private static Form Window(int x, int y, int w, int h)
        {
            Form f = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(x, y, w, h) };
            f.Show();
            Application.DoEvents();
            return f;
        }

        public void Dispose() { host.Dispose(); source.Dispose(); }

        // A first update of a new thumbnail, as DWM receives it: source left, top, right, bottom,
        // destination left, top, right, bottom, visible.
        private int[] Send(Rectangle panel, Rectangle caret, bool zoom)
        {
            IntPtr thumb;
            int[] v = new int[9];
            using (LiveThumbnail t = new LiveThumbnail(host.Handle))
            {
                t.Update(source.Handle, panel, true, caret, zoom);
                DwmStubLastProperties(out thumb, v);
            }
            return v;
        }

        private Rectangle Caret(int x, int y) { return new Rectangle(source.PointToScreen(new Point(x, y)), new Size(2, 16)); }

        [Fact]
        public void ZoomCropsAroundTheCaretAndFillsThePanel()
        {
            Rectangle panel = new Rectangle(10, 10, 150, 100);
            Assert.Equal(new[] { 232, 167, 368, 258, 10, 10, 160, 110, 1 }, Send(panel, Caret(300, 200), true));
            // Near the bottom-right corner the crop stops at the client area's edges.
            Assert.Equal(new[] { 464, 309, 600, 400, 10, 10, 160, 110, 1 }, Send(panel, Caret(590, 390), true));
        }

        [Fact]
        public void ZoomOffOrNoCaretShowsTheWholeSourceLetterboxed()
        {
            int[] whole = { 0, 0, 600, 400, 85, 10, 235, 110, 1 };
            Rectangle panel = new Rectangle(10, 10, 300, 100);
            Assert.Equal(whole, Send(panel, Caret(300, 200), false));
            Assert.Equal(whole, Send(panel, Rectangle.Empty, true));
        }

        [Fact]
        public void SmallPanelHidesOnceAndNewSourceRegistersAnew()
        {
            IntPtr first, second;
            using (LiveThumbnail t = new LiveThumbnail(host.Handle))
            using (Form other = Window(100, 500, 300, 200))
            {
                t.Update(source.Handle, new Rectangle(10, 10, 150, 100), true, Rectangle.Empty, true);
                t.Update(source.Handle, new Rectangle(10, 10, 10, 100), true, Rectangle.Empty, true);
                int[] v = new int[9];
                int updates = DwmStubLastProperties(out first, v);
                Assert.Equal(0, v[8]);
                t.Update(source.Handle, new Rectangle(10, 10, 150, 8), true, Rectangle.Empty, true);
                Assert.Equal(updates, DwmStubLastProperties(out first, v));

                t.Update(other.Handle, new Rectangle(10, 10, 150, 100), true, Rectangle.Empty, true);
                DwmStubLastProperties(out second, v);
                Assert.NotEqual(first, second);
                Assert.Equal(new[] { 0, 0, 300, 200, 10, 10, 160, 110, 1 }, v);
            }
        }
    }
}
