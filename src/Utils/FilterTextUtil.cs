/*
 * Normalises text before further use. Line breaks and many ASCII and full-width symbols become
 * commas, the full-width exclamation mark becomes a Chinese full stop, the full-width dollar
 * becomes "$", and "^" is removed. Comma runs are then collapsed and whitespace trimmed.
 */
using System;

namespace welmetix.Utils
{
    public class FilterTextUtil
    {
        public static string filterText(string text)
        {
            // Replacements run in order. "\r\n" is replaced before "\r" and "\n", so a CRLF yields
            // one comma, not two. "[《]" and "[》]" are matched as literal text, not patterns. Trim
            // removes only whitespace, so leading or trailing commas stay.
            string res = text.Replace("\r\n", ",").Replace("\r", ",").Replace("\n", ",")
                          .Replace("｀", ",")   .Replace("～", ",").Replace("！", "。").Replace("@", ",").
                          Replace("＃", ",").Replace("＄", "$").Replace("……", ",").
                          Replace("&", ",").Replace("＊", ",").Replace("《", ",").
                          Replace("》", ",").Replace("<", ",").Replace(">", ",").Replace("（", ",")
                          .Replace("）", ",").Replace("＋", ",").Replace("—", ",").Replace("：", ",").Replace("？", ",").
                          Replace("／", ",").Replace("｜", ",").Replace("[《]", ",").Replace("[》]", ",").
                          Replace("~", ",").Replace("!", ",")
                         .Replace("#", ",").Replace("＆", ",").Replace("&", ",").Replace("^", "")
                         .Replace(",,,", ",").Replace(",,", ",").Replace(",,", ",").Trim();
            return res;
        }
    }
}
