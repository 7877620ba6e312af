/*
 * Builds the item template for a list of stories on the content details page. Each item becomes a
 * StoryControl whose display properties bind to fields of that item. Its like and tap actions bind
 * to commands on the page's own BindingContext.
 */
using BelbeVia.Controls;
using Xamarin.Forms;

namespace BelbeVia.Views;

public partial class ContentDetailsPage : global::BelbeVia.Views.BaseContentPage {
    private DataTemplate CreateStoryTemplate() {
        // The factory runs once for each realized item, so every item gets its own control and
        // gesture recognizer.
        return new DataTemplate(() => {
            var storyControl = new StoryControl();
            // Plain string paths resolve against the item set as the control's BindingContext.
            storyControl.SetBinding(StoryControl.NameProperty, "Title");
            storyControl.SetBinding(StoryControl.ArticleProperty, "ExcerptCleaned");
            storyControl.SetBinding(StoryControl.AuthorImageProperty, "Author.Image");
            storyControl.SetBinding(StoryControl.AuthorNameProperty, "Author.DisplayName");
            storyControl.SetBinding(StoryControl.CommentCountProperty, "StatsModel.Comments");
            storyControl.SetBinding(StoryControl.HasArticleProperty, "HasExcerptCleaned");
            storyControl.SetBinding(StoryControl.HasTagsProperty, "HasTags");
            storyControl.SetBinding(StoryControl.ImageProperty, "FeaturePhoto");
            storyControl.SetBinding(StoryControl.InfoTextProperty, "InfoText");
            storyControl.SetBinding(StoryControl.IsLikedProperty, "IsLiked");
            // With the page as source, this path reaches the page's BindingContext command, not a
            // member of the item.
            storyControl.SetBinding(StoryControl.LikeCommandProperty, new Binding("BindingContext.LikeStoryCommand", source: this));
            storyControl.SetBinding(StoryControl.LikeCountProperty, "StatsModel.Likes");
            storyControl.SetBinding(StoryControl.SelectedColorProperty, "StoryColor");
            storyControl.SetBinding(StoryControl.StoryIdProperty, "Id");
            storyControl.SetBinding(StoryControl.TagsProperty, "Tags");

            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NavigateToStoryDetailsCommand", source: this));
            // The command receives the tapped item's Id, which identifies which story to open.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
            storyControl.GestureRecognizers.Add(tapGesture);

            return storyControl;
        });
    }
}
