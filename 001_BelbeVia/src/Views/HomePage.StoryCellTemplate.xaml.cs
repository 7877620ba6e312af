/*
 * Builds the list cell for one story item: a StoryControl whose display properties bind to the
 * item, whose like and tap commands bind to the enclosing HomePage's view model, wrapped in a
 * ViewCell and returned as an object.
 */
using BelbeVia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class HomePage : BaseContentPage
    {
        private sealed partial class StoryTemplate
        {
            internal object LoadDataTemplate()
            {
                // The cell's binding context is the story item, so commands held by the page's
                // view model can only be reached by walking up to the ancestor HomePage and
                // binding through its BindingContext.
                var pageSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(HomePage));

                var storyControl = new StoryControl();
                storyControl.SetBinding(StoryControl.NameProperty, new Binding("Title"));
                // The 4-unit bottom margin leaves a gap between consecutive story cells.
                storyControl.Margin = new Thickness(0, 0, 0, 4);
                storyControl.SetBinding(StoryControl.ArticleProperty, new Binding("ExcerptCleaned"));
                storyControl.SetBinding(StoryControl.AuthorImageProperty, new Binding("Author.Image"));
                storyControl.SetBinding(StoryControl.AuthorNameProperty, new Binding("Author.DisplayName"));
                storyControl.SetBinding(StoryControl.CommentCountProperty, new Binding("StatsModel.Comments"));
                storyControl.SetBinding(StoryControl.HasArticleProperty, new Binding("HasExcerptCleaned"));
                storyControl.SetBinding(StoryControl.HasTagsProperty, new Binding("HasTags"));
                storyControl.SetBinding(StoryControl.ImageProperty, new Binding("FeaturePhoto"));
                storyControl.SetBinding(StoryControl.InfoTextProperty, new Binding("InfoText"));
                storyControl.SetBinding(StoryControl.IsLikedProperty, new Binding("IsLiked"));
                // The like command comes from the page rather than the item, so a single command
                // serves every cell.
                storyControl.SetBinding(StoryControl.LikeCommandProperty, new Binding("BindingContext.LikeStoryCommand", source: pageSource));
                storyControl.SetBinding(StoryControl.LikeCountProperty, new Binding("StatsModel.Likes"));
                storyControl.SetBinding(StoryControl.SelectedColorProperty, new Binding("StoryColor"));
                storyControl.SetBinding(StoryControl.StoryIdProperty, new Binding("Id"));
                storyControl.SetBinding(StoryControl.TagsProperty, new Binding("Tags"));

                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.StoryTappedCommand", source: pageSource));
                // The "." path passes the whole story item as the tap command's parameter, so the
                // page's command knows which story was tapped.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                storyControl.GestureRecognizers.Add(tapGestureRecognizer);

                var viewCell = new ViewCell();
                viewCell.View = storyControl;
                return viewCell;
            }
        }
    }
}
