/*
 * Shows a list of Interest tags as badges in the XAML flex layout, with at most MaxTagsInRow names
 * plus one overflow badge at first. Only a new Tags value rebuilds the badges; ShowMore and
 * MaxTagsInRow are read during that rebuild and have no change handler of their own. When ShowMore
 * was true at build time, tapping the overflow badge calls ShowAllTags, which swaps it for the
 * remaining tags.
 */
using BelbeVia.Models.Ui;
using Prism;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TagsDisplayControl : ContentView
    {
        public static BindableProperty TagsProperty =
            BindableProperty.Create(nameof(Tags), typeof(List<Interest>),
                typeof(TagsDisplayControl), null, BindingMode.TwoWay, propertyChanged: OnTagsChanged);

        public static BindableProperty ShowMoreProperty =
           BindableProperty.Create(nameof(ShowMore), typeof(bool),
               typeof(TagsDisplayControl), false, BindingMode.TwoWay);

        public static BindableProperty MaxTagsInRowProperty =
          BindableProperty.Create(nameof(MaxTagsInRow), typeof(int),
              typeof(TagsDisplayControl), 3, BindingMode.TwoWay);


        public TagsDisplayControl()
        {
            InitializeComponent();
        }

        public int MaxTagsInRow
        {
            get => (int)GetValue(MaxTagsInRowProperty);
            set => SetValue(MaxTagsInRowProperty, value);
        }

        public bool ShowMore
        {
            get => (bool)GetValue(ShowMoreProperty);
            set => SetValue(ShowMoreProperty, value);
        }


        public List<Interest> Tags
        {
            get => (List<Interest>)GetValue(TagsProperty);
            set => SetValue(TagsProperty, value);
        }

        static void OnTagsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as TagsDisplayControl;

            if (control is null)
                return;

            //set children
            if (newValue is List<Interest> items)
            {
                control.flex.Children.Clear();

                // The bound i <= MaxTagsInRow allows one iteration past the last name, used for
                // the overflow badge.
                for (int i = 0; i < items.Count && i <= control.MaxTagsInRow; i++)
                {
                    var badge = new Badge
                    {
                        Margin = new Thickness(2),
                    };
                    // The overflow test compares Count with 3: with MaxTagsInRow 3 and 5 tags,
                    // indexes 0 to 2 show names and index 3 reads "... + 2 more".
                    if (i == control.MaxTagsInRow && items.Count > 3)
                    {
                        //badge click event
                        var gr = new TapGestureRecognizer();
                        gr.Command = new Xamarin.Forms.Command(() => control.ShowAllTags());
                        badge.BackgroundColor = Color.Transparent;
                        // The tap handler is attached only if ShowMore is already true when the
                        // badges are built; otherwise the overflow badge is just text.
                        if (control.ShowMore)
                            badge.GestureRecognizers.Add(gr);
                        badge.Text = $"... + {items.Count - i} more";
                    }
                    else
                    {
                        // Selected interests are tinted with the accentColor12 resource;
                        // unselected ones get no BadgeColor here.
                        if (items[i].IsSelected)
                            badge.BadgeColor = (Color)Application.Current.Resources["accentColor12"];
                        badge.BackgroundColor = Color.Transparent;
                        badge.Text = items[i].Name;
                    }
                    control.flex.Children.Add(badge);
                }
            }
        }

        //for show more filter, to display all tags
        void ShowAllTags()
        {
            // Removes the overflow badge that OnTagsChanged placed at index MaxTagsInRow; for 5
            // tags and MaxTagsInRow 3 this drops "+ 2 more" and then appends tags 3 and 4.
            flex.Children.RemoveAt(MaxTagsInRow);
            for (int i = MaxTagsInRow; i < Tags.Count; i++)
            {
                // Uses the same margin, background and selection tint as OnTagsChanged so appended
                // tags match the first ones.
                var badge = new Badge { Text = Tags[i].Name, Margin = new Thickness(2), BackgroundColor = Color.Transparent };
                if (Tags[i].IsSelected)
                    badge.BadgeColor = (Color)Application.Current.Resources["accentColor12"];
                flex.Children.Add(badge);
            }
        }

    }
}
