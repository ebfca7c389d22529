/*
 * Holds a character, a count and an untyped ArrayList; nothing checks that Count matches the list
 * length.
 */
using System.Collections;

namespace welmetix.Models
{
    class PolyphonicWord
    {
        public int Count { get; set; }
        public char Word { get; set; }
        public ArrayList PolyphonicArray { get; set; }

        public PolyphonicWord(int count, char word, ArrayList polyphonicArray)
        {
            Count = count;
            Word = word;
            PolyphonicArray = polyphonicArray;
        }
    }
}
