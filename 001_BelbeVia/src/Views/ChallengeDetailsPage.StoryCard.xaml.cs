/*
 * Builds a story card whose display properties bind to the fields of whatever story object becomes
 * its binding context, while its like and tap commands bind to the page's own view model, so a tap
 * or like on one card reaches a single page-level command.
 */
using BelbeVia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class ChallengeDetailsPage : BaseContentPage
    {
        private StoryControl CreateStoryControl()
        {
            StoryControl storyControl = new StoryControl();

            // Paths without a source resolve against the card's inherited binding context, so they
            // stay unset until a story object arrives. A null Author or StatsModel leaves the
            // property at its default rather than throwing.
            storyControl.SetBinding(StoryControl.NameProperty, new Binding("Title"));
            storyControl.SetBinding(StoryControl.ArticleProperty, new Binding("ExcerptCleaned"));
            storyControl.SetBinding(StoryControl.AuthorImageProperty, new Binding("Author.Image"));
            storyControl.SetBinding(StoryControl.AuthorNameProperty, new Binding("Author.DisplayName"));
            storyControl.SetBinding(StoryControl.CommentCountProperty, new Binding("StatsModel.Comments"));
            storyControl.SetBinding(StoryControl.HasArticleProperty, new Binding("HasExcerptCleaned"));
            storyControl.SetBinding(StoryControl.HasTagsProperty, new Binding("HasTags"));
            storyControl.SetBinding(StoryControl.ImageProperty, new Binding("FeaturePhoto"));
            storyControl.SetBinding(StoryControl.InfoTextProperty, new Binding("InfoText"));
            storyControl.SetBinding(StoryControl.IsLikedProperty, new Binding("IsLiked"));
            // Passing the page as the source makes the path read the command from the page's view
            // model instead of from the story object.
            storyControl.SetBinding(StoryControl.LikeCommandProperty, new Binding("BindingContext.LikeStoryCommand", source: this));
            storyControl.SetBinding(StoryControl.LikeCountProperty, new Binding("StatsModel.Likes"));
            storyControl.SetBinding(StoryControl.SelectedColorProperty, new Binding("StoryColor"));
            storyControl.SetBinding(StoryControl.StoryIdProperty, new Binding("Id"));
            storyControl.SetBinding(StoryControl.TagsProperty, new Binding("Tags"));

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenStoryDetailsCommand", source: this));
            // The command comes from the page, but the parameter comes from the card's story, so a
            // tap sends that story's Id.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Id"));
            storyControl.GestureRecognizers.Add(tapGestureRecognizer);

            return storyControl;
        }
    }
}
