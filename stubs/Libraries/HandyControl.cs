// Stand-in for HandyControl (not served by any registry): only the members welmetix calls.
// Growl shows its message to the user in a small window that closes by itself; TextBox shows
// the attached InfoElement.Placeholder text while it is empty.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Threading;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    public static class Growl
    {
        public static void Info(string message, string token = "") => Show(message, Brushes.SteelBlue);

        public static void Success(string message, string token = "") => Show(message, Brushes.SeaGreen);

        private static void Show(string message, Brush background)
        {
            var window = new System.Windows.Window
            {
                Content = new TextBlock { Text = message, Foreground = Brushes.White, Margin = new Thickness(16, 10, 16, 10), TextWrapping = TextWrapping.Wrap, MaxWidth = 320 },
                Background = background,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            timer.Tick += (s, e) => { timer.Stop(); window.Close(); };
            window.Show();
            timer.Start();
        }
    }

    public static class InfoElement
    {
        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.RegisterAttached(
            "Placeholder", typeof(string), typeof(InfoElement), new PropertyMetadata(null));

        public static void SetPlaceholder(DependencyObject element, string value) => element.SetValue(PlaceholderProperty, value);

        public static string GetPlaceholder(DependencyObject element) => (string)element.GetValue(PlaceholderProperty);
    }

    public class TextBox : System.Windows.Controls.TextBox
    {
        private Brush background;

        static TextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBox), new FrameworkPropertyMetadata(typeof(System.Windows.Controls.TextBox)));
        }

        public TextBox()
        {
            Loaded += (s, e) => ShowPlaceholder();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            ShowPlaceholder();
        }

        // While the box is empty its background is the placeholder text on the box's own background.
        private void ShowPlaceholder()
        {
            string placeholder = InfoElement.GetPlaceholder(this);
            if (string.IsNullOrEmpty(placeholder))
            {
                return;
            }
            if (background == null)
            {
                background = Background ?? Brushes.White;
            }
            if (!string.IsNullOrEmpty(Text))
            {
                Background = background;
                return;
            }
            var hint = new TextBlock { Text = placeholder, Foreground = Brushes.Gray, FontSize = FontSize, FontFamily = FontFamily, Margin = new Thickness(4, 0, 0, 0) };
            var panel = new Border { Background = background, Child = hint };
            Background = new VisualBrush(panel) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = VerticalContentAlignment == VerticalAlignment.Top ? AlignmentY.Top : AlignmentY.Center };
        }
    }
}

namespace HandyControl.Tools
{
    // The namespace is imported by welmetix; none of its members are called.
    internal static class NamespaceMarker
    {
    }
}
