// Plain stand-in for Pinyin4net (not served by any registry): a full reading dictionary would
// outgrow its one caller (welmetix.Utils.PinyinUtil), which nothing calls. It knows no reading.
namespace Pinyin4net
{
    public static class PinyinHelper
    {
        /// <summary>Returns null: this stand-in knows no reading.</summary>
        public static string[] ToHanyuPinyinStringArray(char ch) => null;
    }
}

namespace Pinyin4net.Format
{
    public class HanyuPinyinOutputFormat
    {
    }
}
