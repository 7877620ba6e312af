/*
 * Holds an image as a string, its file name, and a Xamarin.Forms ImageSource for display.
 */
using BelbeVia.Helpers;
using Xamarin.Forms;

namespace BelbeVia.Models.Ui
{
    public class ImageModel 
    {
        public string ImageString { get; set; }
        public string FileName { get; set; }

        public ImageSource ImageSource { get; set; }

    }
}
