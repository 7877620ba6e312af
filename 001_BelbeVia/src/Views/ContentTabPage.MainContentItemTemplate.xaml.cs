/*
 * Builds the data template for the page's content list, turning each item into a
 * MainContentControl. Display properties bind to paths on the item itself, while height and both
 * commands bind with source set to the page, so they resolve against the page and its view model
 * rather than the item.
 */
using System.ComponentModel;
using BelbeVia.Controls;
using BelbeVia.Services;
using BelbeVia.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class ContentTabPage : BaseContentPage
    {
        private DataTemplate CreateContentItemTemplate()
        {
            // The lambda runs for each item the list realizes, so every item gets its own control
            // and tap recognizer.
            return new DataTemplate(() =>
            {
                var contentControl = new MainContentControl();
                contentControl.SetBinding(MainContentControl.NameProperty, "Title");
                contentControl.SetBinding(MainContentControl.ArticleProperty, "Excerpt");
                contentControl.SetBinding(MainContentControl.AuthorImageProperty, "Author.Image");
                contentControl.SetBinding(MainContentControl.AuthorNameProperty, "Author.DisplayName");
                contentControl.SetBinding(MainContentControl.CommentCountProperty, "StatsModel.Comments");
                contentControl.SetBinding(MainContentControl.ContentIdProperty, "Id");
                contentControl.SetBinding(MainContentControl.DateTextProperty, "DateText");
                // Height comes from the page's ContentItemHeight, so all items share one value
                // instead of sizing per item.
                contentControl.SetBinding(VisualElement.HeightRequestProperty, new Binding("ContentItemHeight", source: this));
                contentControl.SetBinding(MainContentControl.ImageProperty, "FeaturePhoto");
                contentControl.SetBinding(MainContentControl.IsLikedProperty, "IsLiked");
                // Every item binds to the same LikeCommand on the page's BindingContext.
                contentControl.SetBinding(MainContentControl.LikeCommandProperty, new Binding("BindingContext.LikeCommand", source: this));
                contentControl.SetBinding(MainContentControl.LikeCountProperty, "StatsModel.Likes");
                contentControl.SetBinding(MainContentControl.TagsProperty, "Tags");
                contentControl.VerticalOptions = LayoutOptions.FillAndExpand;

                var tapGesture = new TapGestureRecognizer();
                // Tapping an item runs the page view model's ContentSelectedCommand, with that
                // item's Id bound as its parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ContentSelectedCommand", source: this));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
                contentControl.GestureRecognizers.Add(tapGesture);

                return contentControl;
            });
        }
    }
}
