/*
 * Exposes bindable values for a group card view whose layout comes from its compiled XAML: image
 * source, name, interest tags, member, post and discussion counts, membership status, a
 * discussions flag and a tags-per-row limit. Each value lives in the Xamarin.Forms bindable
 * property store, so XAML bindings and code using the CLR wrappers read and write the same value.
 */
using BelbeVia.Enums;
using BelbeVia.Models.Ui;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupsCard : ContentView
    {
        /// <summary>
        /// Every property here defaults to two-way binding, so a change made on the card is pushed
        /// back to a bound source as well as received from it.
        /// </summary>
        public static BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(string), typeof(GroupsCard), "", BindingMode.TwoWay);
        public static BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(GroupsCard), "", BindingMode.TwoWay);
        public static BindableProperty TagsProperty = BindableProperty.Create(nameof(Tags), typeof(List<Interest>), typeof(GroupsCard), new List<Interest>(), BindingMode.TwoWay);
        /// <summary>
        /// The member, post and discussion counts all start at 0 until a binding or setter supplies
        /// a value.
        /// </summary>
        public static BindableProperty MembersCountProperty = BindableProperty.Create(nameof(MembersCount), typeof(int), typeof(GroupsCard), 0, BindingMode.TwoWay);
        public static BindableProperty PostsCountProperty = BindableProperty.Create(nameof(PostsCount), typeof(int), typeof(GroupsCard), 0, BindingMode.TwoWay);
        public static BindableProperty DiscussionsCountProperty = BindableProperty.Create(nameof(DiscussionsCount), typeof(int), typeof(GroupsCard), 0, BindingMode.TwoWay);
        /// <summary>
        /// A card with no bound status reports NotJoined.
        /// </summary>
        public static BindableProperty GroupStatusProperty = BindableProperty.Create(nameof(GroupStatus), typeof(UserGroupStatus), typeof(GroupsCard), UserGroupStatus.NotJoined, BindingMode.TwoWay);
        public static BindableProperty DiscussionsEnabledProperty = BindableProperty.Create(nameof(DiscussionsEnabled), typeof(bool), typeof(GroupsCard), null, BindingMode.TwoWay);
        /// <summary>
        /// Defaults to 3 when nothing is bound or set.
        /// </summary>
        public static BindableProperty MaxTagsInRowProperty = BindableProperty.Create(nameof(MaxTagsInRow), typeof(int), typeof(GroupsCard), 3, BindingMode.TwoWay);

        public GroupsCard()
        {
            // Builds the child elements from the compiled XAML, so named elements exist only after
            // this call returns.
            InitializeComponent();
        }

        /// <summary>
        /// Each wrapper only forwards to GetValue or SetValue, casting to the declared type, so no
        /// extra logic runs when the value changes through a binding.
        /// </summary>
        public int MaxTagsInRow
        {
            get { return (int)GetValue(MaxTagsInRowProperty); }
            set { SetValue(MaxTagsInRowProperty, value); }
        }

        public bool DiscussionsEnabled
        {
            get { return (bool)GetValue(DiscussionsEnabledProperty); }
            set { SetValue(DiscussionsEnabledProperty, value); }
        }

        public UserGroupStatus GroupStatus
        {
            get { return (UserGroupStatus)GetValue(GroupStatusProperty); }
            set { SetValue(GroupStatusProperty, value); }
        }

        public int PostsCount
        {
            get { return (int)GetValue(PostsCountProperty); }
            set { SetValue(PostsCountProperty, value); }
        }

        public int DiscussionsCount
        {
            get { return (int)GetValue(DiscussionsCountProperty); }
            set { SetValue(DiscussionsCountProperty, value); }
        }

        public int MembersCount
        {
            get { return (int)GetValue(MembersCountProperty); }
            set { SetValue(MembersCountProperty, value); }
        }

        /// <summary>
        /// The getter returns the stored list itself, so changing its items does not raise a
        /// property change.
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

        public string ImageSource
        {
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
    }
}
