/*
 * Turns off nullable annotations and declares CommonDate with a constructor that does nothing.
 */
#nullable disable annotations

namespace welmetix.Common
{
    public partial class CommonDate
    {
        public CommonDate()
        {
        }
    }


}
