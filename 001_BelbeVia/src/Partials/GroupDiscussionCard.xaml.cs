/*
 * A discussion card view exposes a post's author, text, date, like and comment counts, photo
 * gallery and three commands as bindable properties, so a page can fill it through data binding.
 * Its markup is loaded by the constructor. When the carousel moves to another image,
 * gallery_CurrentItemChanged marks that image as selected in PhotoGallery and writes its 1-based
 * position into imageCurrentPosition. That handler reads PhotoGallery, so both the array and the
 * carousel's items should hold the same image objects.
 */
using System;
using System.Windows.Input;
using BelbeVia.Converters;
using BelbeVia.Models.Ui;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupDiscussionCard : ContentView
    {
        private GroupDiscussionCard control;
        private Label textLabel;
        private CarouselView gallery;
        /// <summary>
        /// Span that gallery_CurrentItemChanged overwrites with the 1-based position of the image
        /// now shown.
        /// </summary>
        private Span imageCurrentPosition;

        public GroupDiscussionCard()
        {
            // Builds the visual tree from the markup; bindings and the gallery's event hookup
            // depend on it having run.
            InitializeComponent();
        }

        public string AuthorImage { get => (string)GetValue(AuthorImageProperty); set => SetValue(AuthorImageProperty, value); }
        public string AuthorName { get => (string)GetValue(AuthorNameProperty); set => SetValue(AuthorNameProperty, value); }
        public int LikesCount { get => (int)GetValue(LikesCountProperty); set => SetValue(LikesCountProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string FormatedDateTime { get => (string)GetValue(FormatedDateTimeProperty); set => SetValue(FormatedDateTimeProperty, value); }
        public int CommentsNumber { get => (int)GetValue(CommentsNumberProperty); set => SetValue(CommentsNumberProperty, value); }
        /// <summary>
        /// The handler matches the carousel's current item against entries of this array, so items
        /// shown must be these same instances for selection and position to come out right.
        /// </summary>
        public DiscussionGalleryImage[] PhotoGallery { get => (DiscussionGalleryImage[])GetValue(PhotoGalleryProperty); set => SetValue(PhotoGalleryProperty, value); }
        /// <summary>
        /// HasComments, HasText, HasPhotoGallery and TotalImageCount are never derived here from
        /// CommentsNumber, Text or PhotoGallery, so whoever binds the card must keep them
        /// consistent.
        /// </summary>
        public bool HasComments { get => (bool)GetValue(HasCommentsProperty); set => SetValue(HasCommentsProperty, value); }
        public bool HasText { get => (bool)GetValue(HasTextProperty); set => SetValue(HasTextProperty, value); }
        public bool HasPhotoGallery { get => (bool)GetValue(HasPhotoGalleryProperty); set => SetValue(HasPhotoGalleryProperty, value); }
        public ICommand LikeCommand { get => (ICommand)GetValue(LikeCommandProperty); set => SetValue(LikeCommandProperty, value); }
        public int TotalImageCount { get => (int)GetValue(TotalImageCountProperty); set => SetValue(TotalImageCountProperty, value); }
        public int DiscussionId { get => (int)GetValue(DiscussionIdProperty); set => SetValue(DiscussionIdProperty, value); }
        public bool IsFullView { get => (bool)GetValue(IsFullViewProperty); set => SetValue(IsFullViewProperty, value); }
        public ICommand ViewCommentsCommand { get => (ICommand)GetValue(ViewCommentsCommandProperty); set => SetValue(ViewCommentsCommandProperty, value); }
        public ICommand OptionsCommand { get => (ICommand)GetValue(OptionsCommandProperty); set => SetValue(OptionsCommandProperty, value); }

        /// <summary>
        /// Keeps the "n/total" counter and the indicator dots on the image the gallery shows.
        /// </summary>
        private void gallery_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // With no gallery bound there is nothing to mark, and the counter keeps whatever text
            // it had.
            if (PhotoGallery == null)
                return;
            // Exactly one image ends up selected when the current item is in the array; if it is
            // not, every image is cleared.
            foreach (var image in PhotoGallery)
                image.IsSelected = image == e.CurrentItem;
            // IndexOf is zero-based, hence the +1: the third of five images gives index 2 and
            // shows "3". An item missing from the array gives -1 and shows "0".
            imageCurrentPosition.Text = (Array.IndexOf(PhotoGallery, e.CurrentItem) + 1).ToString();
        }

        /// <summary>
        /// Only IsFullView is given an explicit default below; the other properties start at their
        /// type's default value.
        /// </summary>
        public static BindableProperty AuthorImageProperty = BindableProperty.Create(nameof(AuthorImage), typeof(string), typeof(GroupDiscussionCard));
        public static BindableProperty AuthorNameProperty = BindableProperty.Create(nameof(AuthorName), typeof(string), typeof(GroupDiscussionCard));
        public static BindableProperty LikesCountProperty = BindableProperty.Create(nameof(LikesCount), typeof(int), typeof(GroupDiscussionCard));
        public static BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(GroupDiscussionCard));
        public static BindableProperty FormatedDateTimeProperty = BindableProperty.Create(nameof(FormatedDateTime), typeof(string), typeof(GroupDiscussionCard));
        public static BindableProperty CommentsNumberProperty = BindableProperty.Create(nameof(CommentsNumber), typeof(int), typeof(GroupDiscussionCard));
        /// <summary>
        /// No property-changed callback is attached, so binding a new array does not reset the
        /// counter or selection until the carousel's current item changes.
        /// </summary>
        public static BindableProperty PhotoGalleryProperty = BindableProperty.Create(nameof(PhotoGallery), typeof(DiscussionGalleryImage[]), typeof(GroupDiscussionCard));
        public static BindableProperty HasCommentsProperty = BindableProperty.Create(nameof(HasComments), typeof(bool), typeof(GroupDiscussionCard));
        public static BindableProperty HasTextProperty = BindableProperty.Create(nameof(HasText), typeof(bool), typeof(GroupDiscussionCard));
        public static BindableProperty HasPhotoGalleryProperty = BindableProperty.Create(nameof(HasPhotoGallery), typeof(bool), typeof(GroupDiscussionCard));
        public static BindableProperty LikeCommandProperty = BindableProperty.Create(nameof(LikeCommand), typeof(ICommand), typeof(GroupDiscussionCard));
        public static BindableProperty TotalImageCountProperty = BindableProperty.Create(nameof(TotalImageCount), typeof(int), typeof(GroupDiscussionCard));
        public static BindableProperty DiscussionIdProperty = BindableProperty.Create(nameof(DiscussionId), typeof(int), typeof(GroupDiscussionCard));
        /// <summary>
        /// Cards show in full view unless a binding sets this to false.
        /// </summary>
        public static BindableProperty IsFullViewProperty = BindableProperty.Create(nameof(IsFullView), typeof(bool), typeof(GroupDiscussionCard), true);
        public static BindableProperty ViewCommentsCommandProperty = BindableProperty.Create(nameof(ViewCommentsCommand), typeof(ICommand), typeof(GroupDiscussionCard));
        public static BindableProperty OptionsCommandProperty = BindableProperty.Create(nameof(OptionsCommand), typeof(ICommand), typeof(GroupDiscussionCard));
    }
}
