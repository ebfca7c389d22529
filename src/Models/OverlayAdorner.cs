/*
 * Lays a half-transparent black mask over an element and places one overlay element on top of it,
 * sized to the adorned element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace welmetix.Models
{
    public class OverlayAdorner : Adorner
    {
        private UIElement _overlayContent;

        public OverlayAdorner(UIElement adornedElement, UIElement overlayContent)
            : base(adornedElement)
        {
            _overlayContent = overlayContent;
            AddVisualChild(_overlayContent);
            AddLogicalChild(_overlayContent);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            return _overlayContent;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The child is sized to the adorned element's RenderSize, not to finalSize, so a 400
            // by 300 element gets a 400 by 300 overlay.
            _overlayContent.Arrange(new Rect(new Point(0, 0), AdornedElement.RenderSize));
            return finalSize;
        }

        /// <summary>
        /// OnRender content draws beneath visual children, so the mask sits under the overlay
        /// content.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // 绘制半透明黑色蒙版
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)), null, new Rect(RenderSize));
        }
    }
}
