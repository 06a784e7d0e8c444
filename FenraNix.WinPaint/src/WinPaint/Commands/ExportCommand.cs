/*
 * Saves the control's affected region as an image file chosen by the user, with the format taken
 * from the file extension. The image clone made for saving is disposed right after the write, and
 * any failure while cloning or saving is shown as a save-file error instead of being thrown.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using FenraNix.UI;
using FenraNix.Utils;
using FenraNix.WinPaint.Helpers;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class ExportCommand : PaintCommand
    {
        // Properties

        public override string Text => Names.ExportLayer;
        public override Image Icon => Icons.export_16x16;

        // Methods

        public override bool CanExecute(PaintControl control)
        {
            // Since it only reads the image, export is allowed on a read-only document, unlike the
            // editing commands.
            return control.Document != null;
        }

        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            string file = null;
            // file is filled by reference with the chosen path; false means the user cancelled and
            // nothing is written.
            if (FileManager.SelectNewFile(ref file, BitmapHelper.ImageFilterSave, Text))
            {
                // Get format
                var extension = Path.GetExtension(file)?.TrimStart('.').ToLower();
                ImageFormat format;
                // The extension is lowercased first, so 'PIC.JPG' maps to Jpeg; '.ico', '.tif' and
                // a missing extension match no branch and fall back to Png.
                if (extension == "png")
                    format = ImageFormat.Png;
                else if (extension == "jpg" || extension == "jpeg")
                    format = ImageFormat.Jpeg;
                else if (extension == "bmp")
                    format = ImageFormat.Bmp;
                else if (extension == "emf")
                    format = ImageFormat.Emf;
                else if (extension == "gif")
                    format = ImageFormat.Gif;
                else if (extension == "exif")
                    format = ImageFormat.Exif;
                else if (extension == "icon")
                    format = ImageFormat.Icon;
                else if (extension == "tiff")
                    format = ImageFormat.Tiff;
                else if (extension == "wmf")
                    format = ImageFormat.Wmf;
                else
                    format = ImageFormat.Png;

                try
                {
                    // Full save
                    using (var image = control.CloneAffectedRegionImage())
                        image.Save(file, format);
                }
                catch (Exception ex)
                {
                    UserMessageHelper.ShowException(control, new UserException(Exceptions.SaveFileException, ex));
                }
            }
        }
    }
}
