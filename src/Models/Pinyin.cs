/*
 * Pairs a single character with a title string, both set by the constructor.
 */
namespace welmetix.Models
{
    public class Pinyin
    {
        public char word { get; set; }
        public string title { get; set; }

        public Pinyin(char word, string title)
        {
            this.word = word;
            this.title = title;
        }
    }
}
