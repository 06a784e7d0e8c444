using System;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.WinPaint;

namespace WinPaintExample
{
    /// <summary>
    /// Opens the paint editor on the image named by the first argument (a drawn sample without
    /// one). Right click on the canvas opens the command menu.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();

            var image = args.Length > 0 ? new Bitmap(args[0]) : CreateSample();
            var form = new Form { Text = "WinPaint", ClientSize = new Size(800, 600) };
            form.Controls.Add(new PaintControl { Dock = DockStyle.Fill, Document = new PaintDocument(image) });

            Application.Run(form);
        }

        private static Bitmap CreateSample()
        {
            var bitmap = new Bitmap(640, 480);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                g.FillEllipse(Brushes.SteelBlue, 60, 60, 260, 200);
                g.FillRectangle(Brushes.Orange, 300, 180, 260, 220);
                g.DrawString("FenraNix.WinPaint", new Font(FontFamily.GenericSansSerif, 28), Brushes.Black, 40, 400);
            }
            return bitmap;
        }
    }
}
