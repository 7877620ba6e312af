/*
 * Builds the item template for group cards on the groups page. Each generated GroupsCard binds its
 * display properties to a Group item and gets a width chosen by platform. Tapping a card runs a
 * navigation command on the page's binding context, passing that Group as the parameter.
 */
using BelbeVia.Controls;
using BelbeVia.Extensions;
using BelbeVia.ViewModels;
using BelbeVia.Models.Ui;
using BelbeVia.Models.Internal;
using BelbeVia.Enums;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupsPage : BaseContentPage
    {
        private bool _isContractButtonClicked = false;
        private bool _isExpanderViewClicked = false;

        public GroupsPage()
        {
            InitializeComponent();
        }

        private DataTemplate CreateGroupsCardTemplate()
        {
            // The factory runs once for each card created, so every card gets its own bindings and
            // tap recognizer.
            return new DataTemplate(() =>
            {
                var card = new GroupsCard();

                card.SetBinding(GroupsCard.NameProperty, nameof(Group.Name));
                card.SetBinding(GroupsCard.DiscussionsCountProperty, nameof(Group.DiscussionsCount));
                card.SetBinding(GroupsCard.DiscussionsEnabledProperty, nameof(Group.DiscussionsEnabled));
                card.SetBinding(GroupsCard.GroupStatusProperty, nameof(Group.Status));
                card.SetBinding(GroupsCard.ImageSourceProperty, nameof(Group.ImageSource));
                // A fixed value rather than a binding, so every card shows at most two tags per
                // row.
                card.SetValue(GroupsCard.MaxTagsInRowProperty, 2);
                card.SetBinding(GroupsCard.MembersCountProperty, nameof(Group.MembersCount));
                card.SetBinding(GroupsCard.PostsCountProperty, nameof(Group.PostsCount));
                card.SetBinding(GroupsCard.TagsProperty, nameof(Group.Interests));

                // On platforms other than iOS and Android the width stays 0.
                double width = 0;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    width = 340;
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    width = 300;
                }
                card.WidthRequest = width;

                var tapGesture = new TapGestureRecognizer();
                // The source is the page, so the command is looked up on the page's BindingContext
                // rather than on the card's Group item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.NavigateToGroupDetailsCommand", source: this));
                // "." binds the parameter to the card's own BindingContext, the Group that was
                // tapped.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                card.GestureRecognizers.Add(tapGesture);

                return card;
            });
        }
    }
}
