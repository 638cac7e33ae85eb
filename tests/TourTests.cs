using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TypeFlow.Tests
{
    public class TourTests
    {
        // Runs a script once the tour shows, with the user's keys and clicks.
        private class Tour : TourForm
        {
            private readonly Action<Tour> script;
            public Tour(Form owner, List<TourStep> steps, Action<Tour> script) : base(owner, steps, null) { this.script = script; }
            // A tour still open after its script ends as Abort rather than hanging the run.
            protected override void OnShown(EventArgs e)
            {
                base.OnShown(e);
                BeginInvoke(new Action(() => { script(this); if (Visible) DialogResult = DialogResult.Abort; }));
            }
            public void Press(Keys k) { OnKeyDown(new KeyEventArgs(k)); }
            public void ClickOn(Control c) { InvokeOnClick(c, EventArgs.Empty); }
        }

        private static Form Owner()
        {
            Form f = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(40, 40), ClientSize = new Size(640, 420), BackColor = Color.Red };
            f.Controls.Add(new TextBox { Bounds = new Rectangle(20, 20, 200, 24) });
            f.Show();
            Application.DoEvents();
            return f;
        }

        private static List<TourStep> Steps(Form owner)
        {
            return new List<TourStep> {
                new TourStep { Title = "Välkommen", Body = "En kort rundtur." },
                new TourStep { Title = "Text", Body = "Skriv här.", Target = () => owner.Controls[0].Bounds },
                new TourStep { Title = "Klart", Body = "Nu kör vi.", Target = () => new Rectangle(40, 300, 100, 60) },
            };
        }

        private static DialogResult Run(Action<Tour> script)
        {
            using (Form owner = Owner())
            using (Tour tour = new Tour(owner, Steps(owner), script))
                return tour.ShowDialog(owner);
        }

        [Fact]
        public void WalkedToTheEndReturnsOk()
        {
            Assert.Equal(DialogResult.OK, Run(t => {
                FlowButton next = t.Controls.OfType<FlowButton>().Single(b => b.Primary);
                for (int i = 0; i < 3; i++) t.ClickOn(next);
            }));
        }

        [Fact]
        public void BackOnTheFirstStepStaysThere()
        {
            int presses = 0;
            Assert.Equal(DialogResult.OK, Run(t => {
                t.Press(Keys.Right); t.Press(Keys.Left); t.Press(Keys.Left);
                while (t.Visible && presses < 10) { t.Press(Keys.Return); presses++; }
            }));
            Assert.Equal(3, presses);
        }

        [Fact]
        public void EscapeOrSkipClosesWithoutResult()
        {
            Assert.Equal(DialogResult.Cancel, Run(t => t.Press(Keys.Escape)));
            Assert.Equal(DialogResult.Cancel, Run(t => t.ClickOn(t.Controls.OfType<TextLink>().Single())));
        }

        private static Bitmap Backdrop(Form owner, List<TourStep> steps)
        {
            Bitmap b = new Bitmap(640, 420);
            using (TourForm tour = new TourForm(owner, steps, null))
            using (Graphics g = Graphics.FromImage(b)) tour.PaintBackdrop(g);
            return b;
        }

        [Fact]
        public void SpotShowsTheOwnerUndimmedAndNoTargetDimsAll()
        {
            using (Form owner = Owner())
            {
                List<TourStep> steps = Steps(owner);
                using (Bitmap b = Backdrop(owner, steps.Skip(2).ToList()))
                {
                    Assert.Equal(Color.Red.ToArgb(), b.GetPixel(90, 330).ToArgb());
                    Assert.InRange(b.GetPixel(5, 5).R, 40, 120);
                }
                using (Bitmap b = Backdrop(owner, steps))
                {
                    Assert.InRange(b.GetPixel(5, 5).R, 40, 120);
                    Assert.True(b.GetPixel(320, 210).R < 40, "the card covers the centre");
                }
            }
        }
    }
}
