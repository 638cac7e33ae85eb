/*
 * Shows a live DWM thumbnail of another window's client area inside a host window, fitted to a
 * given panel rectangle. Update is meant to be called repeatedly: it re-registers when the source
 * window changes, hides the thumbnail when the panel is hidden or too small, and otherwise targets
 * either a letterboxed whole view or a magnified crop around the caret. The displayed crop eases
 * toward that target on each call, scaled by Anim.Dt, and Apply sends properties to DWM only when
 * the rounded rectangles or visibility differ from the last ones sent. Dispose unregisters the
 * thumbnail.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TypeFlow
{
    // Live thumbnail of the target editor, rendered borderless behind TypeFlow
    // via DWM. It crops toward where the next character lands, effectively
    // lenses-ing in on the caret. Skipped unchanged frames send nothing, so
    // DWM only repaints when the crop actually moves.
    internal sealed class LiveThumbnail : IDisposable
    {
        private readonly IntPtr host;
        private IntPtr thumb = IntPtr.Zero, source = IntPtr.Zero;
        /// <summary>
        /// Last values sent to DWM; Apply compares against them to skip redundant calls, and a
        /// source change resets them so the next frame is always sent.
        /// </summary>
        private Rectangle lastDest, lastSrc;
        private bool lastVisible;
        private RectangleF curSrc, curDest; // animated toward the target crop
        /// <summary>
        /// False until the first frame after a source change, so the first crop is placed directly
        /// instead of gliding from the old window's crop.
        /// </summary>
        private bool hasCur;

        /// <summary>
        /// Mirrors the native DWM_THUMBNAIL_PROPERTIES layout; field order and types must match it,
        /// with the BOOLs marshalled as 4-byte ints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PROPS
        {
            public int dwFlags;
            public RECT rcDestination, rcSource;
            public byte opacity;
            [MarshalAs(UnmanagedType.Bool)] public bool fVisible, fSourceClientAreaOnly;
        }
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int L, T, R, B; }

        [DllImport("dwmapi.dll", PreserveSig = true)]
        private static extern int DwmRegisterThumbnail(IntPtr dest, IntPtr src, out IntPtr thumb);
        [DllImport("dwmapi.dll", PreserveSig = true)]
        private static extern int DwmUnregisterThumbnail(IntPtr thumb);
        [DllImport("dwmapi.dll", PreserveSig = true)]
        private static extern int DwmUpdateThumbnailProperties(IntPtr thumb, ref PROPS props);
        [DllImport("user32.dll")] private static extern bool GetClientRect(IntPtr h, out RECT r);
        [DllImport("user32.dll")] private static extern bool ClientToScreen(IntPtr h, ref Point p);

        public LiveThumbnail(IntPtr hostWindow) { host = hostWindow; }

        // caretScreen: screen-space rect of the text caret (insertion point);
        // its vertical mid-line is where incoming text appears, which is what
        // the zoom frames. Empty -> overall view. zoom=false always shows whole.
        public void Update(IntPtr src, Rectangle area, bool visible,
                           Rectangle caretScreen, bool zoom)
        {
            if (src != source)
            {
                Release();
                source = src;
                // A non-zero HRESULT means registration failed; thumb is then zero and each later
                // Update returns early until the source handle changes.
                if (src != IntPtr.Zero && DwmRegisterThumbnail(host, src, out thumb) != 0)
                    thumb = IntPtr.Zero;
                lastDest = lastSrc = Rectangle.Empty;
                lastVisible = false;
                hasCur = false;
            }
            if (thumb == IntPtr.Zero) return;

            RECT cr;
            // Requires a panel larger than 10 pixels each way and a source reporting a non-empty
            // client area; otherwise a shown thumbnail is hidden once.
            bool ok = visible && area.Width > 10 && area.Height > 10
                      && GetClientRect(src, out cr) && cr.R > 0 && cr.B > 0;
            if (!ok)
            {
                if (lastVisible) Apply(Rectangle.Empty, Rectangle.Empty, false);
                return;
            }
            GetClientRect(src, out cr);
            float cw = cr.R, ch = cr.B;

            // Overall view: whole surface, letterboxed into the panel.
            float fit = Math.Min(1f, Math.Min(area.Width / cw, area.Height / ch));
            RectangleF src0 = new RectangleF(0, 0, cw, ch);
            RectangleF dst0 = new RectangleF(area.X + (area.Width - cw * fit) / 2f,
                                             area.Y + (area.Height - ch * fit) / 2f,
                                             cw * fit, ch * fit);

            RectangleF srcT = src0, dstT = dst0;
            // Zoom applies only when the whole view would be scaled below 0.92; otherwise the
            // letterboxed whole view is kept.
            if (zoom && !caretScreen.IsEmpty && fit < 0.92f)
            {
                Point org = Point.Empty;
                ClientToScreen(src, ref org);
                float cx = caretScreen.X - org.X;
                // Converts the caret to source client coordinates and takes its vertical mid-line,
                // where incoming text appears.
                float cy = caretScreen.Y - org.Y + caretScreen.Height / 2f;

                // The crop is no wider than the source or than the panel width divided by 1.10,
                // and takes the panel's aspect ratio; if that makes it taller than the source,
                // height limits it instead. Example: an 800x600 panel over a 1600x900 source gives
                // a crop of about 727x545, magnified 1.10x.
                float zw = Math.Min(cw, area.Width / 1.10f);
                float zh = zw * area.Height / area.Width;
                if (zh > ch) { zh = ch; zw = zh * area.Width / area.Height; }
                // Puts the caret at the crop's horizontal centre and 45% down, clamped so the crop
                // stays inside the source; a caret at cx=100 gives zx=0.
                float zx = Math.Max(0, Math.Min(cw - zw, cx - zw * 0.50f));
                float zy = Math.Max(0, Math.Min(ch - zh, cy - zh * 0.45f));
                srcT = new RectangleF(zx, zy, zw, zh);
                float zf = Math.Min(area.Width / zw, area.Height / zh);
                dstT = new RectangleF(area.X + (area.Width - zw * zf) / 2f,
                                      area.Y + (area.Height - zh * zf) / 2f,
                                      zw * zf, zh * zf);
            }

            // Critically-damped glide between crops (fixed-rate source updates
            // would otherwise look like the panning jumps).
            if (!hasCur) { curSrc = srcT; curDest = dstT; hasCur = true; }
            else
            {
                // k = 1 - e^(-7·Dt) stays between 0 and 1 for non-negative Dt, and a larger Dt
                // closes a larger fraction of the gap to the target, so the glide's pace follows
                // Anim.Dt rather than the number of calls.
                float k = 1f - (float)Math.Exp(-7f * Anim.Dt);
                curSrc = Lerp(curSrc, srcT, k);
                curDest = Lerp(curDest, dstT, k);
            }

            // Rounding to whole pixels makes consecutive frames compare equal once the glide
            // settles, letting Apply stop calling DWM.
            Apply(Rectangle.Round(curSrc), Rectangle.Round(curDest), true);
        }

        private static RectangleF Lerp(RectangleF a, RectangleF b, float t)
        {
            return new RectangleF(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t,
                                  a.Width + (b.Width - a.Width) * t,
                                  a.Height + (b.Height - a.Height) * t);
        }

        private void Apply(Rectangle src, Rectangle dest, bool show)
        {
            if (src == lastSrc && dest == lastDest && show == lastVisible) return;
            lastSrc = src; lastDest = dest; lastVisible = show;
            PROPS p = new PROPS();
            // These flags tell DWM to read the destination, source, opacity, visibility and
            // client-area-only fields, so all five are sent on each update.
            p.dwFlags = 0x1 | 0x2 | 0x4 | 0x8 | 0x10; // dest, source, opacity, visible, clientOnly
            p.rcDestination = new RECT { L = dest.Left, T = dest.Top, R = dest.Right, B = dest.Bottom };
            p.rcSource = new RECT { L = src.Left, T = src.Top, R = src.Right, B = src.Bottom };
            p.opacity = 255;
            p.fVisible = show;
            p.fSourceClientAreaOnly = true;
            DwmUpdateThumbnailProperties(thumb, ref p);
        }

        private void Release()
        {
            // Clearing source as well means a later Update, even with the same handle, registers
            // afresh.
            if (thumb != IntPtr.Zero) DwmUnregisterThumbnail(thumb);
            thumb = IntPtr.Zero; source = IntPtr.Zero;
        }

        public void Dispose() { Release(); }
    }
}
