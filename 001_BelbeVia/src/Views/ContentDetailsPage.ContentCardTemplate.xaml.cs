/*
 * Builds a DataTemplate that turns each bound item into a ContentCard showing its Title,
 * FeaturePhoto and StatsModel.Views. Tapping the card runs OpenContentDetailsCommand from the
 * binding context of the element named detailPage, passing the item's Id.
 */
using BelbeVia.Controls;
using FFImageLoading.Transformations;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelbeVia.Views
{
    public partial class ContentDetailsPage : BaseContentPage
    {
        #region Templates

        private DataTemplate CreateContentCardTemplate()
        {
            // The factory runs once per displayed item, so each card gets its own gesture
            // recognizer.
            return new DataTemplate(() =>
            {
                var card = new ContentCard
                {
                    Margin = new Thickness(6, 8)
                };
                card.SetBinding(ContentCard.NameProperty, "Title");
                card.SetBinding(ContentCard.ImageProperty, "FeaturePhoto");
                card.SetBinding(ContentCard.ViewsProperty, "StatsModel.Views");

                var tapGesture = new TapGestureRecognizer();
                // The command is bound to the detailPage element rather than the card, which reads
                // it from that element's BindingContext instead of from the item.
                tapGesture.SetBinding(
                    TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.OpenContentDetailsCommand", source: this.FindByName<object>("detailPage")));
                // With no explicit source, this resolves against the card's BindingContext, which
                // is the item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
                card.GestureRecognizers.Add(tapGesture);

                return card;
            });
        }

        #endregion
    }
}
