/*
 * Bundles a presenter id and name with speed, text, intactUrl and isSrt, all as strings.
 */
namespace welmetix.Models
{
    public class TransferData
    {
        /// <summary>
        /// These are public fields, not properties, so WPF bindings cannot target them, though
        /// Json.NET still serializes them.
        /// </summary>
        public string anchorId;
        public string anchorName;
        public string speed;
        public string text;
        public string intactUrl;
        public string isSrt;

        public TransferData(string anchorId, string anchorName, string speed, string text, string intactUrl, string isSrt)
        {
            this.anchorId = anchorId;
            this.anchorName = anchorName;
            this.speed = speed;
            this.text = text;
            this.intactUrl = intactUrl;
            this.isSrt = isSrt;
        }
    }
}
