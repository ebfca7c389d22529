/*
 * Uses Pinyin4net to look up the Hanyu Pinyin readings of Chinese characters and keeps only
 * polyphonic ones, meaning those with more than one reading. GetPinYinArray checks just the first
 * character and reports input that is not Chinese, or has a single reading, in a message box.
 * GetPinYinList walks every character and silently skips those with fewer than two readings or
 * whose lookup throws. Repeats of the same character are merged into one PolyphonicWord entry
 * whose Count grows.
 */
using welmetix.Models;
using Pinyin4net;
using Pinyin4net.Format;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace welmetix.Utils
{
    internal class PinyinUtil
    {
        public static ArrayList GetPinYinArray(string text)
        {
            string[] pys = null;
            try
            {
                //直接调用方法即可
                pys = PinyinHelper.ToHanyuPinyinStringArray(text[0]);
            }
            catch
            {
                MessageBox.Show("请选择汉字");
                // This path returns null, while the other failure paths below return an empty
                // list, so callers must handle both.
                return null;
            }
            ArrayList pinyins = new ArrayList();
            if (pys == null)
            {
                MessageBox.Show("请选择汉字");
            }
            else if (pys.Length <= 1)
            {
                MessageBox.Show("当前文字不是多音字", "");
            }
            else
            {
                foreach (string py in pys)
                {
                    // Null readings are dropped; the others are lowercased before being wrapped.
                    if (py != null)
                    {
                        string lowerCased = py.ToLower();
                        pinyins.Add(new Item<string>(lowerCased));
                    }
                }
            }
            return pinyins;
        }

        public static ObservableCollection<PolyphonicWord> GetPinYinList(string text)
        {
            ObservableCollection<PolyphonicWord> words = new ObservableCollection<PolyphonicWord>();
            foreach (var chinese in text)
            {
                try
                {
                    var outputFormat = new HanyuPinyinOutputFormat();
                    var pinyin = PinyinHelper.ToHanyuPinyinStringArray(chinese);
                    if (pinyin == null)
                    {
                        continue;
                    }
                    if (pinyin.Length <= 1)
                    {
                        continue;
                    }
                    ArrayList pinyins = new ArrayList();
                    foreach (string py in pinyin)
                    {
                        if (py != null)
                        {
                            string lowerCased = py.ToLower();
                            pinyins.Add(new Pinyin(chinese, lowerCased));
                        }
                    }
                    // Each new entry starts with count 1. If the same polyphonic character appears
                    // twice, the second occurrence finds the first entry and raises its Count to 2
                    // instead of adding a duplicate.
                    PolyphonicWord newWord = new PolyphonicWord(1, chinese, pinyins);
                    var exsitWord = words.FirstOrDefault(w => w.Word == newWord.Word);
                    if (exsitWord != null)
                    {
                        exsitWord.Count += 1;
                    }
                    else
                    {
                        words.Add(newWord);
                    }
                }
                catch { }
            }
            return words;
        }


    }
}
