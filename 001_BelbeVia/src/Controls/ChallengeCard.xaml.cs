/*
 * Bindable surface of a challenge card: each displayed value is a one-way BindableProperty with a
 * typed wrapper, so pages set or bind them and the compiled XAML layout reads them. Nothing in
 * this class reacts to a change; the layout's own bindings redraw the card.
 */
using System.Collections.Generic;
using BelbeVia.Models.Ui;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    /// <summary>
    /// A challenge in a list: photo with its status badge, title, excerpt, tags and the accepted
    /// and completed counts. Taps are handled by the gesture recognizers its pages add.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChallengeCard : ContentView
    {
        public static BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(ChallengeCard), default(string), BindingMode.OneWay);

        /// <summary>
        /// Counts default to 0, so an unbound card shows zero rather than nothing; a value that
        /// cannot become an int is refused by SetValue, which keeps the getter's unboxing cast
        /// valid.
        /// </summary>
        public static BindableProperty AcceptedCountProperty =
            BindableProperty.Create(nameof(AcceptedCount), typeof(int), typeof(ChallengeCard), 0, BindingMode.OneWay);

        public static BindableProperty CompletedCountProperty =
            BindableProperty.Create(nameof(CompletedCount), typeof(int), typeof(ChallengeCard), 0, BindingMode.OneWay);

        /// <summary>
        /// BadgeText and BadgeVisible are separate, so setting the text alone does not change the
        /// visibility flag, which stays false until a page sets it.
        /// </summary>
        public static BindableProperty BadgeTextProperty =
            BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(ChallengeCard), default(string), BindingMode.OneWay);

        public static BindableProperty BadgeVisibleProperty =
            BindableProperty.Create(nameof(BadgeVisible), typeof(bool), typeof(ChallengeCard), false, BindingMode.OneWay);

        public static BindableProperty ExcerptProperty =
            BindableProperty.Create(nameof(Excerpt), typeof(string), typeof(ChallengeCard), default(string), BindingMode.OneWay);

        /// <summary>
        /// Image and ProfileImage take ImageSource values, so a page can give a file, a stream or a
        /// web address; both default to null.
        /// </summary>
        public static BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(ChallengeCard), default(ImageSource), BindingMode.OneWay);

        /// <summary>
        /// IsPersonalChallenge and IsCompleted default to false, so a card only presents those
        /// states once a page sets them true.
        /// </summary>
        public static BindableProperty IsPersonalChallengeProperty =
            BindableProperty.Create(nameof(IsPersonalChallenge), typeof(bool), typeof(ChallengeCard), false, BindingMode.OneWay);

        public static BindableProperty ProfileImageProperty =
            BindableProperty.Create(nameof(ProfileImage), typeof(ImageSource), typeof(ChallengeCard), default(ImageSource), BindingMode.OneWay);

        /// <summary>
        /// The card stores the list reference only. List&lt;Interest&gt; raises no change events,
        /// so adding items to a list already set does not update the card; assign a new list
        /// instead, since setting the same reference again counts as no change.
        /// </summary>
        public static BindableProperty TagsProperty =
            BindableProperty.Create(nameof(Tags), typeof(List<Interest>), typeof(ChallengeCard), default(List<Interest>), BindingMode.OneWay);

        public static BindableProperty IsCompletedProperty =
            BindableProperty.Create(nameof(IsCompleted), typeof(bool), typeof(ChallengeCard), false, BindingMode.OneWay);

        /// <summary>
        /// InitializeComponent creates the layout first; values from bindings or object
        /// initializers are applied after the constructor returns.
        /// </summary>
        public ChallengeCard()
        {
            InitializeComponent();
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public int AcceptedCount
        {
            get => (int)GetValue(AcceptedCountProperty);
            set => SetValue(AcceptedCountProperty, value);
        }

        public int CompletedCount
        {
            get => (int)GetValue(CompletedCountProperty);
            set => SetValue(CompletedCountProperty, value);
        }

        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }

        public bool BadgeVisible
        {
            get => (bool)GetValue(BadgeVisibleProperty);
            set => SetValue(BadgeVisibleProperty, value);
        }

        public string Excerpt
        {
            get => (string)GetValue(ExcerptProperty);
            set => SetValue(ExcerptProperty, value);
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public bool IsPersonalChallenge
        {
            get => (bool)GetValue(IsPersonalChallengeProperty);
            set => SetValue(IsPersonalChallengeProperty, value);
        }

        public ImageSource ProfileImage
        {
            get => (ImageSource)GetValue(ProfileImageProperty);
            set => SetValue(ProfileImageProperty, value);
        }

        public List<Interest> Tags
        {
            get => (List<Interest>)GetValue(TagsProperty);
            set => SetValue(TagsProperty, value);
        }

        public bool IsCompleted
        {
            get => (bool)GetValue(IsCompletedProperty);
            set => SetValue(IsCompletedProperty, value);
        }
    }
}
