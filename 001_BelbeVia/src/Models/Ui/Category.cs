/*
 * Data holder that ties an id and text to a ContentFilterType value and a Xamarin.Forms Color.
 */
using BelbeVia.Enums;
using Xamarin.Forms;

namespace BelbeVia.Models.Ui
{
    public class Category
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public ContentFilterType ContentFilter { get; set; }
        public Color Color { get; set; }
    }
}
