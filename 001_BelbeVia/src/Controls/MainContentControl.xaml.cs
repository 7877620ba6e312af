/*
 * Bindable surface of a content card: each shown field is a one-way BindableProperty with a typed
 * wrapper, set or bound by the page and read by the compiled XAML layout. Nothing in this class
 * changes IsLiked or LikeCount after a tap; the bound source must update them for the card to
 * reflect a like.
 */
using System.Collections.Generic;
using System.Windows.Input;
using BelbeVia.Models.Ui;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    /// <summary>
    /// A content card that fills the size its page gives it: the cover fills the whole card, with
    /// the author row on top and title, tags, excerpt and like/comment counts below. The like tap
    /// passes ContentId to LikeCommand.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainContentControl : ContentView
    {
        public static BindableProperty NameProperty =
            BindableProperty.Create(nameof(Name), typeof(string), typeof(MainContentControl), default(string), BindingMode.OneWay);

        /// <summary>
        /// Article alone defaults to an empty string rather than null, so layout bindings on it get
        /// text even before a value is set.
        /// </summary>
        public static BindableProperty ArticleProperty =
            BindableProperty.Create(nameof(Article), typeof(string), typeof(MainContentControl), string.Empty, BindingMode.OneWay);

        /// <summary>
        /// The card holds one author's image and name, so a page binding a ContentDto with several
        /// Authors must pick one.
        /// </summary>
        public static BindableProperty AuthorImageProperty =
            BindableProperty.Create(nameof(AuthorImage), typeof(ImageSource), typeof(MainContentControl), default(ImageSource), BindingMode.OneWay);

        public static BindableProperty AuthorNameProperty =
            BindableProperty.Create(nameof(AuthorName), typeof(string), typeof(MainContentControl), default(string), BindingMode.OneWay);

        public static BindableProperty CommentCountProperty =
            BindableProperty.Create(nameof(CommentCount), typeof(int), typeof(MainContentControl), 0, BindingMode.OneWay);

        /// <summary>
        /// Defaults to 0, so a card whose ContentId is never bound passes 0 to LikeCommand.
        /// </summary>
        public static BindableProperty ContentIdProperty =
            BindableProperty.Create(nameof(ContentId), typeof(int), typeof(MainContentControl), 0, BindingMode.OneWay);

        /// <summary>
        /// Takes text already formatted; this class does no date formatting, so callers choose the
        /// format.
        /// </summary>
        public static BindableProperty DateTextProperty =
            BindableProperty.Create(nameof(DateText), typeof(string), typeof(MainContentControl), default(string), BindingMode.OneWay);

        public static BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(MainContentControl), default(ImageSource), BindingMode.OneWay);

        public static BindableProperty IsLikedProperty =
            BindableProperty.Create(nameof(IsLiked), typeof(bool), typeof(MainContentControl), false, BindingMode.OneWay);

        /// <summary>
        /// Defaults to null, so until a command is bound the like tap has nothing to run.
        /// </summary>
        public static BindableProperty LikeCommandProperty =
            BindableProperty.Create(nameof(LikeCommand), typeof(ICommand), typeof(MainContentControl), default(ICommand), BindingMode.OneWay);

        /// <summary>
        /// LikeCount and CommentCount are plain ints that the page supplies; the card does not
        /// count anything itself.
        /// </summary>
        public static BindableProperty LikeCountProperty =
            BindableProperty.Create(nameof(LikeCount), typeof(int), typeof(MainContentControl), 0, BindingMode.OneWay);

        /// <summary>
        /// Only the list reference is stored; List&lt;Interest&gt; raises no change events, so
        /// items added to a list already set do not appear until a new list is assigned.
        /// </summary>
        public static BindableProperty TagsProperty =
            BindableProperty.Create(nameof(Tags), typeof(List<Interest>), typeof(MainContentControl), default(List<Interest>), BindingMode.OneWay);

        /// <summary>
        /// InitializeComponent builds the layout first; bound values and object-initializer values
        /// arrive after the constructor returns.
        /// </summary>
        public MainContentControl()
        {
            InitializeComponent();
        }

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public string Article
        {
            get => (string)GetValue(ArticleProperty);
            set => SetValue(ArticleProperty, value);
        }

        public ImageSource AuthorImage
        {
            get => (ImageSource)GetValue(AuthorImageProperty);
            set => SetValue(AuthorImageProperty, value);
        }

        public string AuthorName
        {
            get => (string)GetValue(AuthorNameProperty);
            set => SetValue(AuthorNameProperty, value);
        }

        public int CommentCount
        {
            get => (int)GetValue(CommentCountProperty);
            set => SetValue(CommentCountProperty, value);
        }

        public int ContentId
        {
            get => (int)GetValue(ContentIdProperty);
            set => SetValue(ContentIdProperty, value);
        }

        public string DateText
        {
            get => (string)GetValue(DateTextProperty);
            set => SetValue(DateTextProperty, value);
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public bool IsLiked
        {
            get => (bool)GetValue(IsLikedProperty);
            set => SetValue(IsLikedProperty, value);
        }

        public ICommand LikeCommand
        {
            get => (ICommand)GetValue(LikeCommandProperty);
            set => SetValue(LikeCommandProperty, value);
        }

        public int LikeCount
        {
            get => (int)GetValue(LikeCountProperty);
            set => SetValue(LikeCountProperty, value);
        }

        public List<Interest> Tags
        {
            get => (List<Interest>)GetValue(TagsProperty);
            set => SetValue(TagsProperty, value);
        }
    }
}
