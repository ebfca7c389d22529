/*
 * Shows a WebBrowser in a borderless window kept over its placement target, so that the browser
 * (a native window) is not clipped by the WPF content around it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace welmetix.UserComponent
{
    public class WebBrowserOverlay
    {
        private readonly FrameworkElement placementTarget;
        private readonly Window window;

        public WebBrowser WebBrowser { get; } = new WebBrowser();

        public WebBrowserOverlay(FrameworkElement placementTarget)
        {
            this.placementTarget = placementTarget;
            window = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Content = WebBrowser,
            };
            placementTarget.Loaded += (s, e) =>
            {
                Window owner = Window.GetWindow(placementTarget);
                window.Owner = owner;
                owner.LocationChanged += (s2, e2) => Place();
                owner.Closed += (s2, e2) => window.Close();
                Place();
                window.Show();
            };
            placementTarget.SizeChanged += (s, e) => Place();
        }

        private void Place()
        {
            if (PresentationSource.FromVisual(placementTarget) == null)
            {
                return;
            }
            Point topLeft = placementTarget.PointToScreen(new Point(0, 0));
            Point bottomRight = placementTarget.PointToScreen(new Point(placementTarget.ActualWidth, placementTarget.ActualHeight));
            var fromDevice = PresentationSource.FromVisual(placementTarget).CompositionTarget.TransformFromDevice;
            topLeft = fromDevice.Transform(topLeft);
            bottomRight = fromDevice.Transform(bottomRight);
            window.Left = topLeft.X;
            window.Top = topLeft.Y;
            window.Width = Math.Max(0, bottomRight.X - topLeft.X);
            window.Height = Math.Max(0, bottomRight.Y - topLeft.Y);
        }
    }
}
