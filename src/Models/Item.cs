/*
 * Wraps one value for a list entry, set by the constructor.
 */
namespace welmetix.Models
{
    public class Item<T>
    {
        public T value { get; set; }

        public Item(T value)
        {
            this.value = value;
        }
    }
}
