/*
 * Builds the home page's challenge section in code: a photo, description label, tag list and
 * view-all-stories button, each bound by property path to the binding context. Tapping the photo
 * or the description both run ChallengeTappedCommand with the current Challenge, the photo through
 * bindings and the label through Tap_Tapped.
 */
using BelbeVia.Helpers;
using BelbeVia.ViewModels;
using Sharpnado.Tabs;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BaseContentPage
    {
        public HomePage()
        {
            // This recognizer is attached only to the description label, so its handler always
            // receives that label as sender.
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += Tap_Tapped;

            Image photoImage = new Image();
            photoImage.SetBinding(Image.SourceProperty, "Challenge.Photo");

            TapGestureRecognizer challengeTap = new TapGestureRecognizer();
            challengeTap.SetBinding(TapGestureRecognizer.CommandProperty, "ChallengeTappedCommand");
            // The command receives whatever challenge the context holds at tap time.
            challengeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Challenge");
            photoImage.GestureRecognizers.Add(challengeTap);

            Label descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, "Challenge.DescriptionCleaned");
            descriptionLabel.GestureRecognizers.Add(tap);

            CollectionView tagsView = new CollectionView();
            tagsView.SetBinding(ItemsView.ItemsSourceProperty, "Challenge.Tags");

            Button viewAllStoriesButton = new Button();
            viewAllStoriesButton.SetBinding(Button.CommandProperty, "ViewAllStoriesCommand");

            Content = new StackLayout
            {
                Children =
                {
                    photoImage,
                    descriptionLabel,
                    tagsView,
                    viewAllStoriesButton
                }
            };
        }

        private void Tap_Tapped(object sender, EventArgs e)
        {
            // Nothing runs unless the label's binding context is a HomePageViewModel with a
            // non-null command; its Challenge is then passed, matching the photo's bound command.
            if (sender is Label)
            {
                if (((Label)sender).BindingContext is HomePageViewModel)
                {
                    if ((((Label)sender).BindingContext as HomePageViewModel).ChallengeTappedCommand != null)
                        (((Label)sender).BindingContext as HomePageViewModel).ChallengeTappedCommand.Execute((((Label)sender).BindingContext as HomePageViewModel).Challenge);
                }
            }

        }

    }
}
