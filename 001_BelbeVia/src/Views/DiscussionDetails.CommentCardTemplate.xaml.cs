/*
 * Builds the item template for a discussion's comment list by binding a new CommentCard's
 * properties to the current Comment item, while its reply and show-replies commands are bound to
 * the page's own binding context instead.
 */
using BelbeVia.Models.Ui;
using BelbeVia.Partials;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views {
    public partial class DiscussionDetails : BaseContentPage {

        private DataTemplate CreateCommentTemplate () {
            // The factory lambda runs for each item the list creates, so every card gets its own
            // set of bindings.
            return new DataTemplate (() => {
                var commentCard = new CommentCard ();
                // Paths built from nameof follow renames of Comment or Author members, and this
                // one reaches through PostedBy to the author.
                commentCard.SetBinding (CommentCard.AuthorNameProperty, new Binding (nameof (Comment.PostedBy) + "." + nameof (Author.DisplayName)));
                commentCard.SetBinding (CommentCard.CommentIdProperty, new Binding (nameof (Comment.Id)));
                commentCard.SetBinding (CommentCard.HasRepliesProperty, new Binding (nameof (Comment.HasReplies)));
                commentCard.SetBinding (CommentCard.ProfileImageProperty, new Binding (nameof (Comment.PostedBy) + "." + nameof (Author.Image)));
                commentCard.SetBinding (CommentCard.RepliesProperty, new Binding (nameof (Comment.Replies)));
                // Setting source to the page makes the path resolve against the page rather than
                // the Comment item, so all cards share the page context's command.
                commentCard.SetBinding (CommentCard.ReplyCommandProperty, new Binding ("BindingContext.ReplyCommand", source: this));
                commentCard.SetBinding (CommentCard.ShowRepliesProperty, new Binding (nameof (Comment.ShowReplies)));
                commentCard.SetBinding (CommentCard.ShowRepliesCommandProperty, new Binding ("BindingContext.ShowRepliesCommand", source: this));
                commentCard.SetBinding (CommentCard.TextProperty, new Binding (nameof (Comment.Message)));
                commentCard.SetBinding (CommentCard.TimePassedProperty, new Binding (nameof (Comment.PostedBefore)));
                commentCard.SetBinding (CommentCard.ViewRepliesTextProperty, new Binding (nameof (Comment.ViewRepliesText)));
                return commentCard;
            });
        }
    }
}
