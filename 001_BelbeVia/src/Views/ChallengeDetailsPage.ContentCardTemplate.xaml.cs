/*
 * Builds the item template for challenge content: each item becomes a spaced card showing its
 * title, feature photo and view count, and a tap passes the item's Id to the page view model's
 * open-details command.
 */
using BelbeVia.Controls;
using BelbeVia.Helpers;
using BelbeVia.Models.Ui;
using BelbeVia.Resources;
using BelbeVia.ViewModels;
using FFImageLoading.Forms;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace BelbeVia.Views
{
    public partial class ChallengeDetailsPage : BaseContentPage
    {
        private DataTemplate CreateContentCardTemplate()
        {
            return new DataTemplate(() =>
            {
                var card = new ContentCard
                {
                    Margin = new Thickness(6d, 8d)
                };
                card.SetBinding(ContentCard.NameProperty, "Title");
                card.SetBinding(ContentCard.ImageProperty, "FeaturePhoto");
                card.SetBinding(ContentCard.ViewsProperty, "StatsModel.Views");

                var tapGesture = new TapGestureRecognizer();
                // The source is the page, so the path reads the page's view model and not the
                // item, which is the card's own binding context.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.OpenContentDetailsCommand", source: this));
                // Without a source, this binding resolves against the item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
                card.GestureRecognizers.Add(tapGesture);

                return card;
            });
        }
    }
}
