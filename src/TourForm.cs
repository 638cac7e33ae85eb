/*
 * Covers the owner's client area with a borderless overlay that paints a one-time snapshot of the
 * owner, dims everything except a rounded hole around the current step's target, and draws a card
 * with the step text and navigation controls. Go only sets goal rectangles for the hole and the
 * card. On each shared Anim.Frame tick, OnFrame eases the live rectangles and the text fade toward
 * those goals, moves the buttons while the card moves, and repaints. Stepping past the last step
 * closes with DialogResult.OK, while Escape or the skip link closes without setting it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TypeFlow {
    /// <summary>
    /// Paints only the snapshot, dimming and card chrome onto a given Graphics; OnPaint calls it
    /// before drawing the step text on top.
    /// </summary>
    internal interface IBackdrop { void PaintBackdrop(Graphics g); }

    // Grab a snapshot of the real UI, cut a hole around the highlighted control,
    // and let a small card walk you through it.
    internal class TourForm : Form, IBackdrop {
        private readonly Form owner;
        private readonly List<TourStep> steps;
        /// <summary>
        /// Taken once in the constructor, so later changes in the owner do not show; Dispose
        /// releases it.
        /// </summary>
        private Bitmap shot;
        /// <summary>
        /// Index 0 is the welcome step: a taller card, the logo, an accent bar and the skip link on
        /// the button row, but no counter or dots.
        /// </summary>
        private int index;

        private RectangleF spot, spotGoal;                 // tinted-free window of the real UI
        /// <summary>
        /// The same pattern as spot: the drawn rectangle and the one it eases toward.
        /// </summary>
        private RectangleF card, cardGoal;
        private float fade;                                // text re-fade on step change
        /// <summary>
        /// Drawn only on step 0; Dispose releases shot but not this bitmap.
        /// </summary>
        private Bitmap logo;

        [DllImport("user32.dll")] private static extern bool PrintWindow(IntPtr h, IntPtr hdc, uint flags);

        public TourForm(Form owner, List<TourStep> steps, Bitmap logo) {
            this.owner = owner; this.steps = steps; this.logo = logo;
            FormBorderStyle = FormBorderStyle.None; StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false; DoubleBuffered = true; KeyPreview = true;
            BackColor = Color.Black;
            // Matching the owner's client area in screen coordinates puts the snapshot, drawn at
            // 0,0, exactly over the owner's pixels.
            Bounds = owner.RectangleToScreen(owner.ClientRectangle);
            shot = Capture(owner);
            bNext.Primary = true; bNext.Click += delegate { Go(index + 1); };
            bBack.Click += delegate { Go(index - 1); };
            lSkip.Text = "Hoppa över rundturen"; lSkip.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { bNext, bBack, lSkip });
            Anim.Frame += OnFrame;
            // Go(0) only sets the goals, so copying them makes the first step appear without
            // easing in. PlaceButtons reads card, so it must run after the copy.
            Go(0);
            spot = spotGoal; card = cardGoal; // open the first step already in place
            PlaceButtons();
        }
        protected override void Dispose(bool disposing) {
            Anim.Frame -= OnFrame;
            if (shot != null) shot.Dispose();
            base.Dispose(disposing);
        }
        private readonly FlowButton bNext = new FlowButton(), bBack = new FlowButton();
        private readonly TextLink lSkip = new TextLink();

        // ---- snapshot ----------------------------------------------------------
        private static Bitmap Capture(Form f) {
            // Bitmap rejects a zero size, so a minimized owner still yields a 1×1 image.
            Bitmap b = new Bitmap(Math.Max(1, f.ClientSize.Width), Math.Max(1, f.ClientSize.Height));
            try {
                using (Graphics g = Graphics.FromImage(b)) {
                    IntPtr hdc = g.GetHdc();
                    bool ok = PrintWindow(f.Handle, hdc, 2);   // PW_RENDERFULLCONTENT
                    g.ReleaseHdc(hdc);
                    // If PrintWindow reports failure, WinForms' own rendering of the form fills
                    // the bitmap instead.
                    if (!ok) f.DrawToBitmap(b, new Rectangle(Point.Empty, b.Size));
                }
            } catch { }
            // Any exception is swallowed, so the tour still opens over whatever was drawn, even a
            // blank image.
            return b;
        }

        // ---- navigation --------------------------------------------------------
        private void Go(int i) {
            // Past the last step the tour ends as completed. Below zero (Left on step 0) nothing
            // happens.
            if (i >= steps.Count) { DialogResult = DialogResult.OK; Close(); return; }
            if (i < 0) return;
            index = i; fade = 0f;
            TourStep s = steps[i];
            // A null or empty target gives a zero-size spot goal at the centre, so the hole
            // shrinks into the middle and the card is centred.
            Rectangle r = s.Target == null ? Rectangle.Empty : s.Target();
            Size cs = ClientSize;
            if (r.Width > 0 && r.Height > 0)
                spotGoal = RectangleF.Inflate(r, Ui.F(8), Ui.F(8));
            else
                spotGoal = new RectangleF(cs.Width / 2f, cs.Height / 2f, 0f, 0f);
            // Go sets index before this call because PlaceCard uses it to pick the card height.
            cardGoal = PlaceCard(spotGoal, r.Width > 0);
            bNext.Text = (i == steps.Count - 1) ? "Kom igång" : (i == 0) ? "Visa mig" : "Nästa";
            bBack.Text = "Tillbaka"; bBack.Visible = i > 0; lSkip.Visible = i < steps.Count - 1;
            Invalidate();
        }

        // Card sits beside the spot: right, left, below or above, whichever fits first.
        private RectangleF PlaceCard(RectangleF s, bool hasTarget) {
            Size cs = ClientSize;
            float w = Ui.F(344), h = Ui.F(index == 0 ? 236 : 222), gap = Ui.F(18), m = Ui.F(16);
            if (!hasTarget) return new RectangleF((cs.Width - w) / 2, (cs.Height - h) / 2, w, h);
            float x, y;
            // Sides are tried in order: right, left, below, above. For example, if Ui.F returns
            // its argument, with a client width of 1000 and spot.Right at 600, 600+18+344=962 ≤
            // 984, so the card goes right and is centred vertically on the spot.
            if (s.Right + gap + w <= cs.Width - m) { x = s.Right + gap; y = s.Y + s.Height / 2 - h / 2; }
            else if (s.X - gap - w >= m) { x = s.X - gap - w; y = s.Y + s.Height / 2 - h / 2; }
            else if (s.Bottom + gap + h <= cs.Height - m) { x = s.X + s.Width / 2 - w / 2; y = s.Bottom + gap; }
            else { x = s.X + s.Width / 2 - w / 2; y = s.Y - gap - h; }
            // The clamp keeps the card inside the margin even when the final "above" fallback
            // would leave the window.
            x = Math.Max(m, Math.Min(cs.Width - m - w, x));
            y = Math.Max(m, Math.Min(cs.Height - m - h, y));
            return new RectangleF(x, y, w, h);
        }

        private void PlaceButtons() {
            int m = FlowButton.ShadowMargin, h = Ui.D(38), wN = Ui.D(112);
            // Buttons are anchored 20 in from the card's bottom-right. Bounds grow by ShadowMargin
            // on each side so the visible face keeps the wN×h size.
            int yB = (int)(card.Bottom - Ui.F(20)) - h;
            bNext.Bounds = new Rectangle((int)(card.Right - Ui.F(20)) - wN - m, yB - m, wN + m * 2, h + m * 2);
            // Back sits left of Next, with a Ui.D(8) gap between their faces.
            bBack.Bounds = new Rectangle(bNext.Left + m - Ui.D(8) - wN - m, yB - m, wN + m * 2, h + m * 2);
            int skipW = lSkip.PreferredWidth;
            // The skip link is sized and shown only on step 0, vertically centred on the button
            // row. Otherwise it is zero-sized and hidden.
            if (index == 0)
                lSkip.Bounds = new Rectangle((int)(card.X + Ui.F(22)), yB + (h - Ui.D(20)) / 2, skipW, Ui.D(20));
            else
                lSkip.Bounds = new Rectangle((int)(card.X + Ui.F(22)), (int)(card.Y + Ui.F(16)), 0, 0);
            lSkip.Visible = index == 0;
        }

        // ---- animation ---------------------------------------------------------
        private static bool Lerp(ref RectangleF r, RectangleF goal, float speed) {
            // Each component is eased separately. Non-short-circuit | makes all four advance every
            // frame, and the result is true while any is still reported as changing.
            float x = r.X, y = r.Y, w = r.Width, h = r.Height;
            bool a = Anim.Approach(ref x, goal.X, speed), b = Anim.Approach(ref y, goal.Y, speed),
                 c = Anim.Approach(ref w, goal.Width, speed), d = Anim.Approach(ref h, goal.Height, speed);
            r = new RectangleF(x, y, w, h); return a | b | c | d;
        }
        private void OnFrame(object s, EventArgs e) {
            // The | again ensures both rectangles are stepped on the same tick.
            bool moving = Lerp(ref spot, spotGoal, 9f) | Lerp(ref card, cardGoal, 9f);
            bool fading = Anim.Approach(ref fade, 1f, 6f);
            if (moving) PlaceButtons();
            if (moving || fading) Invalidate(moving); // spot moves -> backdrop too
        }

        // ---- backdrop + card ---------------------------------------------------
        public void PaintBackdrop(Graphics g) {
            Ui.Hq(g);
            if (shot != null) g.DrawImage(shot, 0, 0, shot.Width, shot.Height);

            // The whole client area minus the rounded hole is filled with translucent near-black,
            // so only the spot shows the snapshot undimmed.
            using (Region r = new Region(new Rectangle(Point.Empty, ClientSize))) {
                // Hole and outline are skipped while the spot is degenerate, e.g. when shrunk to
                // the centre for a step without a target.
                if (spot.Width > 1 && spot.Height > 1) using (GraphicsPath hole = Ui.Round(spot, Ui.F(14)))
                    r.Exclude(hole);
                using (SolidBrush dim = new SolidBrush(Color.FromArgb(178, 3, 4, 8))) g.FillRegion(dim, r);
            }
            if (spot.Width > 1 && spot.Height > 1) {
                Ui.Glow(g, spot, Ui.F(14), Pal.Cyan, 46, Ui.F(10), 6);
                Ui.StrokeRound(g, Pal.A(Pal.Cyan, 210), spot, Ui.F(14), Ui.F(1.6f));
            }
            Ui.Glow(g, card, Ui.F(18), Pal.Blue2, 60, Ui.F(18), 8);
            using (LinearGradientBrush cb = new LinearGradientBrush(new RectangleF(card.X, card.Y - 1, card.Width, card.Height + 2),
                   Color.FromArgb(22, 24, 34), Color.FromArgb(12, 13, 19), 90f))
            using (GraphicsPath p = Ui.Round(card, Ui.F(18))) g.FillPath(cb, p);
            Ui.StrokeRound(g, Color.FromArgb(52, 60, 84), card, Ui.F(18), 1f);
            if (index == 0)
                using (LinearGradientBrush bar = new LinearGradientBrush(
                        new RectangleF(card.X + Ui.F(22), 0, Ui.F(46), 1), Pal.Blue, Pal.Cyan, 0f))
                using (GraphicsPath bp = Ui.Round(new RectangleF(card.X + Ui.F(22), card.Y + Ui.F(20), Ui.F(44), Ui.F(3)), Ui.F(1.5f)))
                    g.FillPath(bar, bp);
        }

        /// <summary>
        /// Left empty because PaintBackdrop covers the full client area, so a background fill would
        /// only be overdrawn.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }
        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            PaintBackdrop(g);
            TourStep s = steps[index];
            // Alpha follows the eased fade, and the text starts Ui.F(6) low and slides up as fade
            // climbs from 0 toward 1.
            int alpha = (int)(255 * Anim.EaseOut(fade));
            float dy = (1f - Anim.EaseOut(fade)) * Ui.F(6);
            int xp = (int)(card.X + Ui.F(22));
            int yp = (int)(card.Y + Ui.F(36) + dy);
            int wp = (int)(card.Width - Ui.F(44));

            if (index > 0) {
                // Step 0 is left out of the count: with 5 steps, index 2 reads "2 av 4".
                string step = index + " av " + (steps.Count - 1);
                Size z = Ui.Measure(g, step, Ui.Small);
                Ui.Text(g, step, Ui.Small, Pal.A(Pal.Faint, alpha), (int)(card.Right - Ui.F(22)) - z.Width, (int)(card.Y + Ui.F(13)));
            }
            if (index == 0 && logo != null) {
                float ls = Ui.F(34);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(logo, new RectangleF(card.Right - Ui.F(22) - ls, card.Y + Ui.F(16), ls, ls));
            }
            using (Font tf = new Font(Ui.Head.FontFamily, Ui.F(19), Ui.Head.Style, GraphicsUnit.Pixel))
                Ui.Text(g, s.Title, tf, Pal.A(Pal.Ink, alpha), xp, yp);
            // The body box starts Ui.D(34) under the title and stops Ui.F(78) above the card
            // bottom, clear of the button row. Its colour mixes from WinBottom toward Label by the
            // fade alpha.
            TextRenderer.DrawText(g, s.Body, Ui.Label, new Rectangle(xp, yp + Ui.D(34), wp, (int)(card.Bottom - Ui.F(78)) - (yp + Ui.D(34))),
                Pal.Mix(Pal.WinBottom, Pal.Label, alpha / 255f), TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);

            // step dots along the top of the card
            float xd = card.X + Ui.F(22), yd = card.Y + Ui.F(21);
            // One dot per step after the welcome: the current dot is 16 wide, earlier ones are
            // dimmed cyan, later ones Line2, and each dot advances xd by its width plus 5.
            if (index > 0) for (int i = 1; i < steps.Count; i++) {
                bool on = i == index; float w = on ? Ui.F(16) : Ui.F(6);
                RectangleF dr = new RectangleF(xd, yd - Ui.F(3), w, Ui.F(6));
                Ui.FillRound(g, on ? Pal.Cyan : (i < index ? Pal.A(Pal.Cyan, 110) : Pal.Line2), dr, Ui.F(3));
                xd += w + Ui.F(5);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape) Close();
            else if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Right) { Go(index + 1); e.SuppressKeyPress = true; }
            else if (e.KeyCode == Keys.Left) Go(index - 1);
        }
    }
}
