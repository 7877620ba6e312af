/*
 * Builds the data template that draws one story as a card on the home page, and declares a small
 * holder that pairs a headline story with the day's stories. The template's factory runs each time
 * the template is realized, so every card gets its own set of views. Each view reads its value
 * from the item through a property-path string binding. A path that does not match the item's
 * properties leaves that view at its default instead of throwing, so a renamed model property
 * needs the matching string changed here.
 */
using System.Collections.Generic;
using BelbeVia.Common.Services.Client;
using BelbeVia.Common.Services.Platform;
using BelbeVia.Common.Services.Stories;
using BelbeVia.Common.Services.Users;
using BelbeVia.Models.Api.Apis;
using BelbeVia.Models.Api.Stories;
using BelbeVia.Models.Client;
using BelbeVia.Models.Client.Stories;
using BelbeVia.Models.Ui;
using BelbeVia.Models.Ui.Extensions;
using FFImageLoading.Transformations;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BaseContentPage
    {
        /// <summary>
        /// Pairs one lead story with a list of the day's other stories; both are plain settable
        /// properties with no defaults, so either may be null until assigned.
        /// </summary>
        private class InvestigatedStories
        {
            public Story HeadlineStory { get; set; }
            public List<Story> StoriesOfTheDay { get; set; }
        }

        private static DataTemplate CreateStoryTemplate()
        {
            return new DataTemplate(() =>
            {
                var featurePhoto = new Image { Aspect = Aspect.AspectFill, HeightRequest = 180 };
                featurePhoto.SetBinding(Image.SourceProperty, "FeaturePhoto");

                var title = new Label { FontAttributes = FontAttributes.Bold };
                title.SetBinding(Label.TextProperty, "Title");

                var excerpt = new Label();
                excerpt.SetBinding(Label.TextProperty, "ExcerptCleaned");
                // Visibility follows its own flag rather than whether the text is empty, so the
                // model must keep HasExcerptCleaned consistent with ExcerptCleaned.
                excerpt.SetBinding(VisualElement.IsVisibleProperty, "HasExcerptCleaned");

                var authorImage = new Image { WidthRequest = 32, HeightRequest = 32 };
                // Dotted paths walk nested objects; if Author is null, both the image and the name
                // stay empty.
                authorImage.SetBinding(Image.SourceProperty, "Author.Image");

                var authorName = new Label { VerticalTextAlignment = TextAlignment.Center };
                authorName.SetBinding(Label.TextProperty, "Author.DisplayName");

                var author = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { authorImage, authorName }
                };

                var tags = new FlexLayout { Wrap = FlexWrap.Wrap };
                tags.SetBinding(BindableLayout.ItemsSourceProperty, "Tags");
                tags.SetBinding(VisualElement.IsVisibleProperty, "HasTags");

                var infoText = new Label { FontSize = 12 };
                infoText.SetBinding(Label.TextProperty, "InfoText");

                var likes = new Label();
                likes.SetBinding(Label.TextProperty, "StatsModel.Likes");
                // The trigger makes the like count bold only while IsLiked equals true; when it
                // turns false, the label's earlier font attributes come back.
                var likedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsLiked"),
                    Value = true
                };
                likedTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
                likes.Triggers.Add(likedTrigger);

                var comments = new Label();
                comments.SetBinding(Label.TextProperty, "StatsModel.Comments");

                var stats = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { likes, comments }
                };

                var colorBar = new BoxView { HeightRequest = 4 };
                colorBar.SetBinding(BoxView.ColorProperty, "StoryColor");

                // Children stack top to bottom in this order, so the colour bar sits above the
                // photo and the stats row comes last.
                var card = new StackLayout
                {
                    Children = { colorBar, featurePhoto, title, excerpt, author, tags, infoText, stats }
                };
                // ClassId carries the story's Id on the card view itself, so code that holds only
                // the view can tell which story it shows.
                card.SetBinding(Element.ClassIdProperty, "Id");

                var tap = new TapGestureRecognizer();
                // The "." path binds to the whole binding context, so the tap's parameter is the
                // story item itself rather than one of its properties.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                card.GestureRecognizers.Add(tap);

                return card;
            });
        }
    }
}
