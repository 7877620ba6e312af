/*
 * Builds the item template for a list of challenges: each item becomes a ChallengeCard whose
 * properties bind to the item's Challenge fields, and a tap runs the view model's
 * NavigateToChallengeDetailsCommand with the challenge Id.
 */
using BelbeVia.Controls;
using BelbeVia.Converters;
using BelbeVia.Models.Ui;
using BelbeVia.Services;
using BelbeVia.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class AllChallengesView : ContentView
    {
        private DataTemplate CreateChallengeItemTemplate()
        {
            // The factory runs once per created item, so each card gets fresh bindings resolved
            // against that item's BindingContext.
            return new DataTemplate(() =>
            {
                var card = new ChallengeCard();
                card.SetBinding(ChallengeCard.TitleProperty, nameof(Challenge.Title));
                card.SetBinding(ChallengeCard.AcceptedCountProperty, nameof(Challenge.Accepted));
                card.SetBinding(ChallengeCard.BadgeTextProperty, nameof(Challenge.BadgeText));
                card.SetBinding(ChallengeCard.BadgeVisibleProperty, nameof(Challenge.BadgeVisible));
                card.SetBinding(ChallengeCard.CompletedCountProperty, nameof(Challenge.Completed));
                card.SetBinding(ChallengeCard.ExcerptProperty, nameof(Challenge.Description));
                card.SetBinding(ChallengeCard.ImageProperty, nameof(Challenge.Photo));
                card.SetBinding(ChallengeCard.TagsProperty, nameof(Challenge.Tags));

                var tap = new TapGestureRecognizer();
                // Sourcing from this (the view) reaches the page's view model; without it, the
                // path would resolve against the Challenge item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.NavigateToChallengeDetailsCommand", source: this));
                // Uses the default source, the item itself, so the tapped challenge's Id is
                // passed.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, nameof(Challenge.Id));
                card.GestureRecognizers.Add(tap);

                return new ViewCell { View = card };
            });
        }
    }
}
