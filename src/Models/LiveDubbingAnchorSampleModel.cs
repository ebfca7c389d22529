/*
 * Holds a live sample's url, name and description, plus a playing flag that starts at "0".
 */
using welmetix.Common;

namespace welmetix.Models
{
    public class LiveDubbingAnchorSampleModel : ViewModelBase
    {
        public string url { get; set; }
        public string name { get; set; }
        public string desc { get; set; }

        /// <summary>
        /// Bind to IsPlaying; setting isPlaying directly skips notification.
        /// </summary>
        public string IsPlaying
        {
            get { return isPlaying; }
            set { isPlaying = value; onPropertyChanged("IsPlaying"); }
        }

        public string isPlaying { get; set; } = "0";
    }
}
