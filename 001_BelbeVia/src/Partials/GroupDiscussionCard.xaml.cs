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
        /// <summary>
        /// Each property is registered against GroupDiscussionCard and keyed by nameof its CLR
        /// wrapper, so renaming a wrapper property renames the binding key too; XAML bindings
        /// naming the old key would stop resolving.
        /// </summary>
        public static BindableProperty AuthorImageProperty = BindableProperty.Create(nameof(AuthorImage), typeof(string), typeof(GroupDiscussionCard));
        public static BindableProperty AuthorNameProperty = BindableProperty.Create(nameof(AuthorName), typeof(string), typeof(GroupDiscussionCard));
        public static BindableProperty LikesCountProperty = BindableProperty.Create(nameof(LikesCount), typeof(int), typeof(GroupDiscussionCard));
        public static BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(GroupDiscussionCard));
        public static BindableProperty FormatedDateTimeProperty = BindableProperty.Create(nameof(FormatedDateTime), typeof(string), typeof(GroupDiscussionCard));
        public static BindableProperty CommentsNumberProperty = BindableProperty.Create(nameof(CommentsNumber), typeof(int), typeof(GroupDiscussionCard));
        /// <summary>
        /// Typed as an array, so a caller binding a List or other collection gets a type mismatch
        /// rather than the gallery; callers must supply DiscussionGalleryImage[].
        /// </summary>
        public static BindableProperty PhotoGalleryProperty = BindableProperty.Create(nameof(PhotoGallery), typeof(DiscussionGalleryImage[]), typeof(GroupDiscussionCard));
        public static BindableProperty HasCommentsProperty = BindableProperty.Create(nameof(HasComments), typeof(bool), typeof(GroupDiscussionCard));
        public static BindableProperty HasTextProperty = BindableProperty.Create(nameof(HasText), typeof(bool), typeof(GroupDiscussionCard));
        public static BindableProperty HasPhotoGalleryProperty = BindableProperty.Create(nameof(HasPhotoGallery), typeof(bool), typeof(GroupDiscussionCard));
        public static BindableProperty LikeCommandProperty = BindableProperty.Create(nameof(LikeCommand), typeof(ICommand), typeof(GroupDiscussionCard));
        /// <summary>
        /// TotalImageCount is a separate value from PhotoGallery, so nothing here keeps the counter
        /// in step with the array length; whoever sets one must set the other.
        /// </summary>
        public static BindableProperty TotalImageCountProperty = BindableProperty.Create(nameof(TotalImageCount), typeof(int), typeof(GroupDiscussionCard));
        public static BindableProperty DiscussionIdProperty = BindableProperty.Create(nameof(DiscussionId), typeof(int), typeof(GroupDiscussionCard));
        /// <summary>
        /// Defaults to true, so a card shows its full view unless a caller sets this to false;
        /// every other bool here defaults to false.
        /// </summary>
        public static BindableProperty IsFullViewProperty = BindableProperty.Create(nameof(IsFullView), typeof(bool), typeof(GroupDiscussionCard), true);
        public static BindableProperty ViewCommentsCommandProperty = BindableProperty.Create(nameof(ViewCommentsCommand), typeof(ICommand), typeof(GroupDiscussionCard));
        public static BindableProperty OptionsCommandProperty = BindableProperty.Create(nameof(OptionsCommand), typeof(ICommand), typeof(GroupDiscussionCard));
    }
}
