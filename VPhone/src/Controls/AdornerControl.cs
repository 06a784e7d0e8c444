using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace VPhone.Controls
{
    /// <summary>
    /// Shows a control over an element (e.g. the loading sign over a list), covering it whole.
    /// </summary>
    public class AdornerControl : Adorner
    {
        private readonly UIElement m_child;

        public AdornerControl(UIElement adornedElement, UIElement child) : base(adornedElement)
        {
            m_child = child;
            AddVisualChild(child);
            // Goes into the adorner layer above the element once the element is in a window.
            if (adornedElement is FrameworkElement element)
                element.Loaded += (s, e) =>
                {
                    if (VisualTreeHelper.GetParent(this) == null)
                        AdornerLayer.GetAdornerLayer(element)?.Add(this);
                };
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => m_child;

        protected override Size MeasureOverride(Size constraint)
        {
            m_child.Measure(constraint);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_child.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
