/*
 * Provides a story card view whose data comes only through bindable properties, so a page or view
 * model supplies the image, texts, tag list, counts, flags and like, comment and more commands by
 * binding. The constructor loads the XAML and then sizes the background box and image grid to the
 * main page width, which makes the image area as tall as the screen is wide. Every property here
 * is declared with BindingMode.OneWay by default, so values flow from the binding source into the
 * control and changes made on the control are not written back. Each CLR property is a plain
 * GetValue/SetValue wrapper over its static BindableProperty field.
 */
using System.Collections.Generic;
using System.Windows.Input;
using BelbeVia.Models.Ui;
using FFImageLoading.Forms;
using Prism;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoryControl : ContentView
    {
        public StoryControl()
        {
            // InitializeComponent must run first, because it assigns the named XAML elements
            // backgroundBox and imageGrid that the next two lines use.
            InitializeComponent();

            // The width is read once, here, so a later change in page width such as rotation does
            // not resize these elements. MainPage must already be set, and if it has not been laid
            // out its Width is still -1, which as a HeightRequest means no explicit height.
            backgroundBox.HeightRequest = Xamarin.Forms.Application.Current.MainPage.Width;
            imageGrid.HeightRequest = Xamarin.Forms.Application.Current.MainPage.Width;
        }

        public static BindableProperty ImageProperty = BindableProperty.Create(
            nameof(Image),
            typeof(ImageSource),
            typeof(StoryControl),
            default(ImageSource),
            BindingMode.OneWay);

        public static BindableProperty NameProperty = BindableProperty.Create(
            nameof(Name),
            typeof(string),
            typeof(StoryControl),
            default(string),
            BindingMode.OneWay);

        public static BindableProperty TagsProperty = BindableProperty.Create(
            nameof(Tags),
            typeof(List<Interest>),
            typeof(StoryControl),
            default(List<Interest>),
            BindingMode.OneWay);

        /// <summary>
        /// Unlike the other text properties, which default to null, Article defaults to
        /// string.Empty.
        /// </summary>
        public static BindableProperty ArticleProperty = BindableProperty.Create(
            nameof(Article),
            typeof(string),
            typeof(StoryControl),
            string.Empty,
            BindingMode.OneWay);

        public static BindableProperty AuthorImageProperty = BindableProperty.Create(
            nameof(AuthorImage),
            typeof(ImageSource),
            typeof(StoryControl),
            default(ImageSource),
            BindingMode.OneWay);

        public static BindableProperty AuthorNameProperty = BindableProperty.Create(
            nameof(AuthorName),
            typeof(string),
            typeof(StoryControl),
            default(string),
            BindingMode.OneWay);

        public static BindableProperty InfoTextProperty = BindableProperty.Create(
            nameof(InfoText),
            typeof(string),
            typeof(StoryControl),
            default(string),
            BindingMode.OneWay);

        public static BindableProperty LikeCommandProperty = BindableProperty.Create(
            nameof(LikeCommand),
            typeof(ICommand),
            typeof(StoryControl),
            default(ICommand),
            BindingMode.OneWay);

        public static BindableProperty CommentCommandProperty = BindableProperty.Create(
            nameof(CommentCommand),
            typeof(ICommand),
            typeof(StoryControl),
            default(ICommand),
            BindingMode.OneWay);

        public static BindableProperty MoreCommandProperty = BindableProperty.Create(
            nameof(MoreCommand),
            typeof(ICommand),
            typeof(StoryControl),
            default(ICommand),
            BindingMode.OneWay);

        /// <summary>
        /// Without a binding the selected color is black.
        /// </summary>
        public static BindableProperty SelectedColorProperty = BindableProperty.Create(
            nameof(SelectedColor),
            typeof(Color),
            typeof(StoryControl),
            Color.Black,
            BindingMode.OneWay);

        /// <summary>
        /// StoryId defaults to 0 and is a plain int.
        /// </summary>
        public static BindableProperty StoryIdProperty = BindableProperty.Create(
            nameof(StoryId),
            typeof(int),
            typeof(StoryControl),
            0,
            BindingMode.OneWay);

        /// <summary>
        /// Because of OneWay, toggling IsLiked on the control does not update the source; the
        /// source must change its own value, typically through LikeCommand.
        /// </summary>
        public static BindableProperty IsLikedProperty = BindableProperty.Create(
            nameof(IsLiked),
            typeof(bool),
            typeof(StoryControl),
            false,
            BindingMode.OneWay);

        /// <summary>
        /// Counts are stored as given with no range check, so a source that sends -1 will have -1
        /// stored.
        /// </summary>
        public static BindableProperty LikeCountProperty = BindableProperty.Create(
            nameof(LikeCount),
            typeof(int),
            typeof(StoryControl),
            0,
            BindingMode.OneWay);

        public static BindableProperty CommentCountProperty = BindableProperty.Create(
            nameof(CommentCount),
            typeof(int),
            typeof(StoryControl),
            0,
            BindingMode.OneWay);

        /// <summary>
        /// HasArticle is independent of Article, so an empty Article with HasArticle true still
        /// reads true; the source must keep the two consistent.
        /// </summary>
        public static BindableProperty HasArticleProperty = BindableProperty.Create(
            nameof(HasArticle),
            typeof(bool),
            typeof(StoryControl),
            false,
            BindingMode.OneWay);

        /// <summary>
        /// HasTags is likewise not derived from Tags: setting Tags to an empty or null list leaves
        /// HasTags unchanged.
        /// </summary>
        public static BindableProperty HasTagsProperty = BindableProperty.Create(
            nameof(HasTags),
            typeof(bool),
            typeof(StoryControl),
            false,
            BindingMode.OneWay);

        /// <summary>
        /// Bindings call SetValue directly rather than these setters, so any logic added to a
        /// wrapper setter would be skipped for bound updates; use a propertyChanged callback on the
        /// BindableProperty instead.
        /// </summary>
        public bool HasTags
        {
            get { return (bool)GetValue(HasTagsProperty); }
            set { SetValue(HasTagsProperty, value); }
        }

        public bool HasArticle
        {
            get { return (bool)GetValue(HasArticleProperty); }
            set { SetValue(HasArticleProperty, value); }
        }

        public int CommentCount
        {
            get { return (int)GetValue(CommentCountProperty); }
            set { SetValue(CommentCountProperty, value); }
        }

        public int LikeCount
        {
            get { return (int)GetValue(LikeCountProperty); }
            set { SetValue(LikeCountProperty, value); }
        }

        public bool IsLiked
        {
            get { return (bool)GetValue(IsLikedProperty); }
            set { SetValue(IsLikedProperty, value); }
        }

        public int StoryId
        {
            get { return (int)GetValue(StoryIdProperty); }
            set { SetValue(StoryIdProperty, value); }
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public ICommand MoreCommand
        {
            get { return (ICommand)GetValue(MoreCommandProperty); }
            set { SetValue(MoreCommandProperty, value); }
        }

        public ICommand CommentCommand
        {
            get { return (ICommand)GetValue(CommentCommandProperty); }
            set { SetValue(CommentCommandProperty, value); }
        }

        public ICommand LikeCommand
        {
            get { return (ICommand)GetValue(LikeCommandProperty); }
            set { SetValue(LikeCommandProperty, value); }
        }

        public string InfoText
        {
            get { return (string)GetValue(InfoTextProperty); }
            set { SetValue(InfoTextProperty, value); }
        }

        public string AuthorName
        {
            get { return (string)GetValue(AuthorNameProperty); }
            set { SetValue(AuthorNameProperty, value); }
        }

        public ImageSource AuthorImage
        {
            get { return (ImageSource)GetValue(AuthorImageProperty); }
            set { SetValue(AuthorImageProperty, value); }
        }

        public string Article
        {
            get { return (string)GetValue(ArticleProperty); }
            set { SetValue(ArticleProperty, value); }
        }

        /// <summary>
        /// Only assigning a new list raises a property change; adding to or removing from the same
        /// List instance gives no notification, because List does not report collection changes.
        /// </summary>
        public List<Interest> Tags
        {
            get { return (List<Interest>)GetValue(TagsProperty); }
            set { SetValue(TagsProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }
}
