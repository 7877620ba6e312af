/*
 * Bindable comment with its poster, an observable list of replies of the same type, and state for
 * showing or hiding them. PostedBefore formats DateCreated through StringExtensions. Toggling
 * ShowReplies also notifies ViewRepliesText, so the label flips with it.
 */
using System;
using BelbeVia.Helpers;
using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    public class Comment : BindableBase
    {
        bool _showReplies;
        public int Id { get; set; }
        public DateTime DateCreated { get; set; }
        public string Message { get; set; }
        public Author PostedBy { get; set; }
        public ObservableCollection<Comment> Replies {
            get { return _replies; }
            set { SetProperty(ref _replies, value); }
        }
        public string PostedBefore
        {
            get { return StringExtensions.FormatPostedBeforeText(DateCreated); }
        }


        ObservableCollection<Comment> _replies;

        bool _hasReplies;
        /// <summary>
        /// Stored apart from Replies and not recomputed when Replies is replaced.
        /// </summary>
        public bool HasReplies
        {
            get { return _hasReplies; }
            set { SetProperty(ref _hasReplies, value); }
        }

        public bool ShowReplies
        {
            get { return _showReplies; }
            set
            {
                // The callback runs only when SetProperty actually changed the value, so
                // ViewRepliesText is re-read only on a real toggle.
                SetProperty(
                    ref _showReplies,
                    value,
                    () =>
                    {
                        RaisePropertyChanged(nameof(ViewRepliesText));
                    });
            }
        }

        public string ViewRepliesText
        {
            get { return (ShowReplies) ? "Hide replies" : "View replies"; }
        }
    }
}
