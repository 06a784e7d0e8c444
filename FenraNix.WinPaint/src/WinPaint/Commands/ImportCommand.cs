/*
 * Loads a user-chosen image file and places it as a new floating selection layer at the bitmap
 * view's location. Any current work layer is committed before the new one replaces it. Failures
 * while choosing, loading or placing the file are shown as an open-file error.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI;
using FenraNix.Utils;
using FenraNix.WinPaint.Helpers;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class ImportCommand : PaintCommand
    {
        // Properties

        public override string Text => Names.ImportLayer;
        public override Image Icon => Icons.import_16x16;

        // Methods

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && !control.Document.IsReadOnly;
        }

        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            try
            {
                string file = null;
                // Image.FromFile can return a non-Bitmap image such as a metafile; the Bitmap cast
                // then throws and is reported by the catch below.
                if (FileManager.SelectFile(ref file, BitmapHelper.ImageFilterOpen, Text))
                {
                    // Open file
                    var image = (Bitmap)Image.FromFile(file);

                    // Create layer
                    control.CommitWorkLayer();
                    var bitmapView = PaintControlHelper.GetBitmapView(control);
                    control.WorkLayer = new PaintWorkLayerSelection(new PaintLayer(image, true, bitmapView.Location));
                }
            }
            catch (Exception ex)
            {
                UserMessageHelper.ShowException(control, new UserException(Exceptions.OpenFileException, ex));
            }
        }
    }
}
