/*
 * Builds the content tab's item template, where each card shows its item's title, photo and view
 * count, and a tap runs the page's content-selected command with that item's Id.
 */
using BelbeVia.Controls;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentTabPage : BaseContentPage
    {
        public ContentTabPage()
        {
            InitializeComponent();
        }

        private DataTemplate CreateContentItemTemplate()
        {
            // The factory runs for each card the list creates, so every card gets its own tap
            // recognizer.
            return new DataTemplate(() =>
            {
                var card = new ContentCard();
                card.SetBinding(ContentCard.NameProperty, "Title");
                card.SetBinding(ContentCard.ImageProperty, "FeaturePhoto");
                card.SetBinding(ContentCard.ViewsProperty, "StatsModel.Views");

                var tap = new TapGestureRecognizer();
                // The source is the page, since the card's own BindingContext is the list item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ContentSelectedCommand", source: this));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
                card.GestureRecognizers.Add(tap);

                return card;
            });
        }
    }
}
