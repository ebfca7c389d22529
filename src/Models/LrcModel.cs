/*
 * Ties one lyric line's text and time value to the TextBlock that shows it.
 */
using System.Windows;
using System.Windows.Controls;

namespace welmetix.Models
{
    public class LrcModel
    {
        public TextBlock c_LrcTb { get; set; }
        public string LrcText { get; set; }
        public double Time { get; set; }
    }
}
