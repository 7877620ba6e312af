/*
 * Sets a tapped image's source to heart_full.png, and the constructor builds the page's compiled
 * XAML layout.
 */
using System;
using FFImageLoading.Forms;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChallengesPage : BaseContentPage, IDestructible
    {
        public ChallengesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender must be a CachedImage or the cast throws, and nothing here sets the image
        /// back.
        /// </summary>
        private void favoriteImage_Tapped(object sender, EventArgs e)
        {
            ((CachedImage)sender).Source = "heart_full.png";
        }
    }
}
