/*
 * Builds the row template for the stories list, in which each row is a StoryControl whose display
 * properties bind to the Story item it shows. Like and tap commands bind to the page's own view
 * model instead, and the tap passes the story's Id to the navigation command.
 */
using BelbeVia.Controls;
using BelbeVia.Models.Ui;
using BelbeVia.Resources;
using BelbeVia.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class StoriesPage : BaseContentPage
    {
        private DataTemplate CreateStoryItemTemplate()
        {
            // The factory runs once for each cell created, so every row gets its own control and
            // gesture recognizer.
            return new DataTemplate(() =>
            {
                var storyControl = new StoryControl();
                storyControl.SetBinding(StoryControl.NameProperty, nameof(Story.Title));
                storyControl.Margin = new Thickness(0, 0, 0, 4);
                storyControl.SetBinding(StoryControl.ArticleProperty, nameof(Story.ExcerptCleaned));
                // Dotted paths read nested members of the Story item, here its Author and
                // StatsModel.
                storyControl.SetBinding(StoryControl.AuthorImageProperty, "Author.Image");
                storyControl.SetBinding(StoryControl.AuthorNameProperty, "Author.DisplayName");
                storyControl.SetBinding(StoryControl.CommentCountProperty, "StatsModel.Comments");
                storyControl.SetBinding(StoryControl.HasArticleProperty, nameof(Story.HasExcerptCleaned));
                storyControl.SetBinding(StoryControl.HasTagsProperty, nameof(Story.HasTags));
                storyControl.SetBinding(StoryControl.ImageProperty, nameof(Story.FeaturePhoto));
                storyControl.SetBinding(StoryControl.InfoTextProperty, nameof(Story.InfoText));
                storyControl.SetBinding(StoryControl.IsLikedProperty, nameof(Story.IsLiked));
                // The row's binding context is the Story item, so source: this makes the binding
                // read the command from the page's BindingContext.
                storyControl.SetBinding(StoryControl.LikeCommandProperty, new Binding("BindingContext.LikeStoryCommand", source: this));
                storyControl.SetBinding(StoryControl.LikeCountProperty, "StatsModel.Likes");
                storyControl.SetBinding(StoryControl.SelectedColorProperty, nameof(Story.StoryColor));
                storyControl.SetBinding(StoryControl.StoryIdProperty, nameof(Story.Id));
                storyControl.SetBinding(StoryControl.TagsProperty, nameof(Story.Tags));

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NavigateToStoryDetailsCommand", source: this));
                // The parameter binds to the row's item, so the command receives that story's Id.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, nameof(Story.Id));
                storyControl.GestureRecognizers.Add(tapGesture);

                // The template must return a Cell, so the control is wrapped in a ViewCell.
                return new ViewCell { View = storyControl };
            });
        }
    }
}
