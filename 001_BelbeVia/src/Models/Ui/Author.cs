/*
 * Plain holder of an image string and display name, used as the poster on Comment, Content and
 * Discussion.
 */
namespace BelbeVia.Models.Ui
{
    public class Author
    {
        public string Image { get; set; }
        public string DisplayName { get; set; }
    }
}
