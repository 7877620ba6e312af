/*
 * Builds the data template for the page's discussion list, where each item is a StackLayout
 * holding one GroupDiscussionCard. The card's display properties bind to fields of the item's
 * Discussion, while its like, options and view-comments commands bind to commands on the page's
 * own BindingContext.
 */
using System.ComponentModel;
using BelbeVia.Extensions;
using BelbeVia.Models.Ui;
using BelbeVia.Partials;
using BelbeVia.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class GroupDetailsPage : BaseContentPage
    {
        private DataTemplate CreateDiscussionItemTemplate()
        {
            // The factory lambda runs for each item view the list creates, so every item gets its
            // own layout and card, and the card inherits the item's Discussion as its binding
            // context.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout();

                var card = new GroupDiscussionCard
                {
                    Margin = new Thickness(16d, 8d)
                };
                // Dotted paths such as "Author.Image" resolve step by step against the item's
                // Discussion, so the card follows nested Author and Stats values.
                card.SetBinding(GroupDiscussionCard.AuthorImageProperty, nameof(Discussion.Author) + ".Image");
                card.SetBinding(GroupDiscussionCard.AuthorNameProperty, nameof(Discussion.Author) + ".DisplayName");
                card.SetBinding(GroupDiscussionCard.CommentsNumberProperty, nameof(Discussion.Stats) + ".Comments");
                card.SetBinding(GroupDiscussionCard.DiscussionIdProperty, nameof(Discussion.Id));
                card.SetBinding(GroupDiscussionCard.FormatedDateTimeProperty, nameof(Discussion.DatePosted));
                card.SetBinding(GroupDiscussionCard.HasCommentsProperty, nameof(Discussion.HasComments));
                card.SetBinding(GroupDiscussionCard.HasPhotoGalleryProperty, nameof(Discussion.HasPhotoGallery));
                card.SetBinding(GroupDiscussionCard.HasTextProperty, nameof(Discussion.HasDescription));
                // Set as a fixed value rather than bound, so every card built by this template
                // gets false whatever the item holds.
                card.SetValue(GroupDiscussionCard.IsFullViewProperty, false);
                // Using source: this resolves the path through the page's BindingContext instead
                // of the item, so one page-level command serves every card in the list.
                card.SetBinding(GroupDiscussionCard.LikeCommandProperty, new Binding("BindingContext.LikeDiscussionCommand", source: this));
                card.SetBinding(GroupDiscussionCard.LikesCountProperty, nameof(Discussion.Stats) + ".Likes");
                card.SetBinding(GroupDiscussionCard.OptionsCommandProperty, new Binding("BindingContext.OptionsCommand", source: this));
                card.SetBinding(GroupDiscussionCard.PhotoGalleryProperty, nameof(Discussion.PhotoGallery));
                card.SetBinding(GroupDiscussionCard.TextProperty, nameof(Discussion.Description));
                card.SetBinding(GroupDiscussionCard.TotalImageCountProperty, nameof(Discussion.PhotoGalleryCount));
                card.SetBinding(GroupDiscussionCard.ViewCommentsCommandProperty, new Binding("BindingContext.NavigateToDiscussionDetailsCommand", source: this));

                // The layout is returned as the item's root view, with the card as its only child.
                layout.Children.Add(card);
                return layout;
            });
        }
    }
}
