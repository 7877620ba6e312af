/*
 * Displays a single comment as a reusable view, with an avatar, author name, text, elapsed time
 * and reply controls. Every value arrives through a bindable property that a parent page can bind
 * one way, and the reply and show-replies actions are passed in as commands. The constructor
 * builds the layout with InitializeComponent and then hides the reply label on Android.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using BelbeVia.Models.Ui;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentCard : ContentView
    {
        /// <summary>
        /// Each property is registered with CommentCard as its owner and with BindingMode.OneWay,
        /// so source changes flow into the card and nothing written through the setters is pushed
        /// back to the source.
        /// </summary>
        public static BindableProperty ProfileImageProperty = BindableProperty.Create(nameof(ProfileImage), typeof(string), typeof(CommentCard), null, BindingMode.OneWay);
        public static BindableProperty AuthorNameProperty = BindableProperty.Create(nameof(AuthorName), typeof(string), typeof(CommentCard), null, BindingMode.OneWay);
        public static BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CommentCard), null, BindingMode.OneWay);
        public static BindableProperty TimePassedProperty = BindableProperty.Create(nameof(TimePassed), typeof(string), typeof(CommentCard), null, BindingMode.OneWay);
        public static BindableProperty HasRepliesProperty = BindableProperty.Create(nameof(HasReplies), typeof(bool), typeof(CommentCard), null, BindingMode.OneWay);
        public static BindableProperty ViewRepliesTextProperty = BindableProperty.Create(nameof(ViewRepliesText), typeof(string), typeof(CommentCard), null, BindingMode.OneWay);
        public static BindableProperty CommentIdProperty = BindableProperty.Create(nameof(CommentId), typeof(int), typeof(CommentCard), null, BindingMode.OneWay);
        public static BindableProperty IsReplyModeProperty = BindableProperty.Create(nameof(IsReplyMode), typeof(bool), typeof(CommentCard), null, BindingMode.OneWay);
        public static BindableProperty ShowRepliesProperty = BindableProperty.Create(nameof(ShowReplies), typeof(bool), typeof(CommentCard), null, BindingMode.OneWay);
        /// <summary>
        /// Both commands default to null, so the card can be created before any command is bound.
        /// </summary>
        public static BindableProperty ReplyCommandProperty = BindableProperty.Create(nameof(ReplyCommand), typeof(ICommand), typeof(CommentCard), null, BindingMode.OneWay);
        public static BindableProperty ShowRepliesCommandProperty = BindableProperty.Create(nameof(ShowRepliesCommand), typeof(ICommand), typeof(CommentCard), null, BindingMode.OneWay);
        /// <summary>
        /// The property itself is one way, so replacing the whole collection on the source updates
        /// the card. Adds and removes inside the existing ObservableCollection raise its own
        /// CollectionChanged notifications instead.
        /// </summary>
        public static BindableProperty RepliesProperty = BindableProperty.Create(nameof(Replies), typeof(ObservableCollection<Comment>), typeof(CommentCard), null, BindingMode.OneWay);

        /// <summary>
        /// Each wrapper only forwards to GetValue or SetValue and casts the result, so values set
        /// in code and values set by bindings share the same store. The casts assume the stored
        /// value matches the registered type.
        /// </summary>
        public string ProfileImage { get => (string)GetValue(ProfileImageProperty); set => SetValue(ProfileImageProperty, value); }
        public string AuthorName { get => (string)GetValue(AuthorNameProperty); set => SetValue(AuthorNameProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string TimePassed { get => (string)GetValue(TimePassedProperty); set => SetValue(TimePassedProperty, value); }
        public bool HasReplies { get => (bool)GetValue(HasRepliesProperty); set => SetValue(HasRepliesProperty, value); }
        public string ViewRepliesText { get => (string)GetValue(ViewRepliesTextProperty); set => SetValue(ViewRepliesTextProperty, value); }
        public int CommentId { get => (int)GetValue(CommentIdProperty); set => SetValue(CommentIdProperty, value); }
        public bool IsReplyMode { get => (bool)GetValue(IsReplyModeProperty); set => SetValue(IsReplyModeProperty, value); }
        public bool ShowReplies { get => (bool)GetValue(ShowRepliesProperty); set => SetValue(ShowRepliesProperty, value); }
        public ICommand ReplyCommand { get => (ICommand)GetValue(ReplyCommandProperty); set => SetValue(ReplyCommandProperty, value); }
        public ICommand ShowRepliesCommand { get => (ICommand)GetValue(ShowRepliesCommandProperty); set => SetValue(ShowRepliesCommandProperty, value); }
        public ObservableCollection<Comment> Replies { get => (ObservableCollection<Comment>)GetValue(RepliesProperty); set => SetValue(RepliesProperty, value); }

        public CommentCard()
        {
            // This call must run first because it creates the named element replyLbl, and touching
            // that field before it would dereference null.
            InitializeComponent();
            // On Android the reply label is hidden once, at construction, whatever ReplyCommand or
            // IsReplyMode hold. Other platforms keep the visibility the layout gives it.
            if (Device.RuntimePlatform == Device.Android)
            {
                replyLbl.IsVisible = false;
            }
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
        }
    }
}
