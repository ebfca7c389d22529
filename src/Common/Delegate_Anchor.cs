/*
 * Static relay: assigning Send stores the Edit_Anchor and at once raises Get with it.
 */
using welmetix.Models;

namespace welmetix.Common
{
    public class Delegate_Anchor
    {
        private static Edit_Anchor edit_Anchor;
        public delegate void PropertyChangedEventHandler(Edit_Anchor e);
        public static event PropertyChangedEventHandler Get;
        public static Edit_Anchor Send
        {
            get { return edit_Anchor; }
            set
            {
                edit_Anchor = value;
                // Needs a Get subscriber before Send is set, as Get is invoked with no null check.
                Get(edit_Anchor);
            }
        }
    }
}
