/*
 * Pairs an integer Id with a Title, both set by the constructor.
 */
namespace welmetix.Models
{
    public class TypeModel
    {
        public int Id { get; set; }
        public string Title { get; set; }

        public TypeModel(int id, string title)
        {
            this.Id = id;
            this.Title = title;
        }
    }
}
