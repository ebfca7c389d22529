/*
 * Carries the progress of a split synthesis job: frame counters, per-frame texts and urls, and
 * optional taskId, bgmUrl and intactUrl values.
 */
namespace welmetix.Models
{
    public class SplitDataModel
    {
        public int currentSynthFrame { get; set; }
        public int currentPlayFrame { get; set; }
        public int totalFrames { get; set; }

        public string[] textArray { get; set; }

        public string[] urlArray { get; set; }

        public string taskId { get; set; }

        public string bgmUrl { get; set; }
        public string intactUrl{ get; set; }

        /// <summary>
        /// Nothing checks that the counters stay within totalFrames or that the arrays hold
        /// totalFrames entries; the three trailing values default to empty strings.
        /// </summary>
        public SplitDataModel(int currentSynthFrame, int currentPlayFrame, int totalFrames, string[] textArray, string[] urlArray,string taskId = "",string bgmUrl = "",string intactUrl ="")
        {
            this.currentSynthFrame = currentSynthFrame;
            this.currentPlayFrame = currentPlayFrame;
            this.totalFrames = totalFrames;
            this.textArray = textArray;
            this.urlArray = urlArray;
            this.taskId = taskId;
            this.bgmUrl = bgmUrl;
            this.intactUrl = intactUrl;

        }
    }
}
