/*
 * Pairs a presenter id with its name; both come from the constructor and stay writable afterward.
 */
using welmetix.Common;

namespace welmetix.Models
{
    public class Edit_Anchor
    {
        public string anchorId{ get; set; }
        public string anchorName{ get; set; }
        public  Edit_Anchor(string anchorId, string anchorName)
        {
            this.anchorId = anchorId;
            this.anchorName = anchorName;
        }
    }
}
