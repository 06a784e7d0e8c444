/*
 * Builds the button's template in code: a horizontal StackPanel holding an Image bound to
 * ImageSource, followed by the button's content. A locally set Template wins over a style's
 * template, and this one has only the panel, so the button draws no border or background of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace VPhone.Controls
{
    /// <summary>
    /// A button showing an image (ImageSource) before its content.
    /// </summary>
    public class ImageTextButton : Button
    {
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            "ImageSource",
            typeof(ImageSource),
            typeof(ImageTextButton));

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public ImageTextButton()
        {
            var image = new FrameworkElementFactory(typeof(Image));
            // TemplatedParent ties the image to this button's ImageSource dependency property, so
            // setting the property swaps the picture without rebuilding the template.
            image.SetBinding(Image.SourceProperty, new Binding("ImageSource") { RelativeSource = RelativeSource.TemplatedParent });
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(image);
            panel.AppendChild(content);
            Template = new ControlTemplate(typeof(ImageTextButton)) { VisualTree = panel };
        }
    }
}
