/*
 * Builds the all-groups page. The constructor loads the compiled XAML, and a template factory
 * makes, for each group item, a vertical stack showing the group's name above a nested list of its
 * interests.
 */
using BelbeVia.Models.Ui;
using BelbeVia.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views/AllGroupsPage.xaml")]
    public partial class AllGroupsPage : BaseContentPage
    {
        public AllGroupsPage()
        {
            InitializeComponent();
        }

        private DataTemplate CreateGroupTemplate()
        {
            // The lambda runs for each realized item, so every item gets its own label, list and
            // stack.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(InterestGroup.Name)));

                var interestsView = new CollectionView();
                interestsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding(nameof(InterestGroup.Interests)));

                var layout = new StackLayout
                {
                    BindingContext = null,
                    Children = { nameLabel, interestsView }
                };
                // Screen readers announce each stack by the same group name the label shows.
                layout.SetBinding(AutomationProperties.NameProperty, new Binding(nameof(InterestGroup.Name)));
                layout.RemoveBinding(BindingContextProperty);

                return layout;
            });
        }
    }
}
