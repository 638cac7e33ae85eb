using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TypeFlow.Example
{
    // The host program's part: settings, the first-run tour, and a live thumbnail of an editor
    // window in the preview panel.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Config.Load();
            TextBox text = new TextBox { Multiline = true, Bounds = new Rectangle(12, 12, 400, 396) };
            Panel preview = new Panel { Bounds = new Rectangle(424, 12, 464, 396), BackColor = Color.Black };
            Form main = new Form { Text = "TypeFlow", ClientSize = new Size(900, 420) };
            main.Controls.AddRange(new Control[] { text, preview });
            main.Shown += delegate
            {
                if (!Config.Settings.TutorialDone) ShowTour(main, text, preview);
                OpenEditor(main, preview);
            };
            Application.Run(main);
        }

        static void ShowTour(Form main, Control text, Control preview)
        {
            List<TourStep> steps = new List<TourStep>
            {
                new TourStep { Title = "Välkommen", Body = "En kort rundtur visar var allt finns." },
                new TourStep { Title = "Din text", Body = "Skriv eller klistra in texten här.", Target = () => text.Bounds },
                new TourStep { Title = "Förhandsvisning", Body = "Här följer du markören i redigeraren.", Target = () => preview.Bounds },
            };
            using (TourForm tour = new TourForm(main, steps, null))
                if (tour.ShowDialog(main) == DialogResult.OK)
                {
                    Config.Settings.TutorialDone = true;
                    Config.Save();
                }
        }

        static void OpenEditor(Form main, Control preview)
        {
            TextBox box = new TextBox { Multiline = true, Dock = DockStyle.Fill };
            Form editor = new Form { Text = "Redigerare", StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(main.Right + 8, main.Top, 640, 480) };
            editor.Controls.Add(box);
            LiveThumbnail thumb = new LiveThumbnail(main.Handle);
            EventHandler frame = delegate
            {
                Point at = box.GetPositionFromCharIndex(box.SelectionStart);
                Rectangle caret = new Rectangle(box.PointToScreen(at), new Size(1, box.Font.Height));
                thumb.Update(editor.Handle, preview.Bounds, true, caret, Config.Settings.FocusZoom);
            };
            Anim.Frame += frame;
            editor.FormClosed += delegate { Anim.Frame -= frame; thumb.Dispose(); };
            editor.Show();
        }
    }
}
