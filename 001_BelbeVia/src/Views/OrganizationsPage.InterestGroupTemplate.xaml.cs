/*
 * Builds the data template that renders one interest group: a heading bound to the group's name
 * above a bindable stack that repeats the caller's interest template for each of the group's
 * interests. The heading's style and color are looked up by key, in the page's resources first and
 * then in the application's.
 */
using BelbeVia.Models;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class OrganizationsPage : BaseContentPage
    {
        private DataTemplate CreateInterestGroupTemplate(DataTemplate interestTemplate)
        {
            // The factory runs once per realized group item, so each group gets its own views.
            return new DataTemplate(() =>
            {
                var container = new StackLayout();

                var nameLabel = new Label
                {
                    Style = (Style)FindStaticResource("Heading2LabelStyle")
                };
                nameLabel.SetBinding(Label.TextProperty, nameof(InterestGroup.Name));
                nameLabel.TextColor = (Color)FindStaticResource("neutral1Color");
                nameLabel.VerticalOptions = LayoutOptions.Start;
                container.Children.Add(nameLabel);

                var interestsLayout = new StackLayout
                {
                    Margin = new Thickness(0, 8)
                };
                // Resolved against each group's binding context, so every group lists only its own
                // interests.
                interestsLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(InterestGroup.Interests));
                interestsLayout.Spacing = 16;
                BindableLayout.SetItemTemplate(interestsLayout, interestTemplate);
                container.Children.Add(interestsLayout);

                return container;
            });
        }

        /// <summary>
        /// Page-level entries shadow application-level ones with the same key. Returns null when
        /// neither dictionary has the key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
