using System.Collections.ObjectModel;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Threading.Tasks;
using BelbeVia.Constants;
using BelbeVia.Models.Ui;
using System.Linq;
using System.Collections.Generic;
using Prism.Navigation;
using BelbeVia.Services;
using Prism.Services;
using Prism.Plugin.Popups;
using Rg.Plugins.Popup.Contracts;
using BelbeVia.Popups;

namespace BelbeVia.Views
{
    /// <summary>
    /// This page is used to create a group. It has multiple use cases. This page is used when a user is
    /// creating a group from scratch. It is also used when a user wants to start process of changing a group
    /// into a small team. Thirdly, when a user wants to edit an existing small team.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllGroupsPage : BaseContentPage
    {
        ObservableCollection<Interest> _allInterests;
        DropboxModel _airportsData;
        ObservableCollection<Interest> _postInterestItems;
        ObservableCollection<Interest> _liveInterestItems;
        Group _group;

        ObservableCollection<Interest> _followerInterests;
        ObservableCollection<Interest> _fullGroupInterests;
        ObservableCollection<Interest> _postGroupInterests;
        ObservableCollection<Interest> _airports;
        ObservableCollection<Interest> _filteredAirports;
        ObservableCollection<Interest> _liveAirports;
        ObservableCollection<Interest> _allGroups;
        IPopupMenu _popupMenu;

        IPopupNavigation _popupNavigation;

        public AllGroupsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only this constructor sets up the popup services, the collections and the height; the
        /// parameterless one leaves them all null.
        /// </summary>
        public AllGroupsPage(IPopupMenu popupMenu, IPopupNavigation popupNavigation)
        {
            InitializeComponent();
            _popupMenu = popupMenu;
            _popupNavigation = popupNavigation;
            _allInterests = new ObservableCollection<Interest>();
            _postInterestItems = new ObservableCollection<Interest>();
            _liveInterestItems = new ObservableCollection<Interest>();
            _postGroupInterests = new ObservableCollection<Interest>();
            _airports = new ObservableCollection<Interest>();
            _filteredAirports = new ObservableCollection<Interest>();
            _liveAirports = new ObservableCollection<Interest>();
            _allGroups = new ObservableCollection<Interest>();

            // Height follows the main display's Height from DeviceDisplay, which is reported in
            // pixels.
            HeightRequest = DeviceDisplay.MainDisplayInfo.Height;
        }

        void CreateGroupButtonTapped(object sender, System.EventArgs e)
        {
            // Every handler forwards to the page model only when BindingContext is an
            // AllGroupsPageModel; otherwise the event does nothing.
            if (BindingContext is AllGroupsPageModel groupsPageModel)
            {
                groupsPageModel.CreateGroupButtonTapped(sender, e);
            }
        }

        /// <summary>
        /// This is used to pre-populate the screen. This gets loaded when a user is changing a group into a small team.
        /// This also loads up when a user wants to update their small team.
        /// </summary>
        public async Task Initialize(Group group, List<Interest> filters)
        {
            // Finishes at once without loading anything if the binding context is not set yet, so
            // it must be called after binding.
            if (BindingContext is AllGroupsPageModel pageModel)
            {
                await pageModel.Initialize(group, filters);
            }
        }
        void SearchInterestEntryChanged(object sender, TextChangedEventArgs e)
        {
            // Only update the filtered interests if the entry is empty or has a least 3 characters.
            if (e != null)
            {
                // Texts of one or two characters are ignored, so the last list shown stays in
                // place until the text is cleared or reaches three characters.
                if (string.IsNullOrEmpty(e.NewTextValue) || e.NewTextValue.Length > 2)
                {
                    if (BindingContext is AllGroupsPageModel allGroupsPage)
                    {
                        // Filters on the search box's own text, not e.NewTextValue, lowercased; a
                        // null Text passes null through to ShowFilteredInterestItems.
                        string searchQuery = interestSearchBar.SearchBox.Text?.ToLower();
                        allGroupsPage.ShowFilteredInterestItems(searchQuery);
                    }
                }
            }
        }

        void SearchAirportEntryChanged(object sender, TextChangedEventArgs e)
        {
            if (e != null)
            {
                // Same rule as the interest search: empty text resets the list, and one or two
                // characters leave the current airport list unchanged.
                if(string.IsNullOrEmpty(e.NewTextValue) || e.NewTextValue.Length > 2)
                {
                    if(BindingContext is AllGroupsPageModel allGroupsPage)
                    {
                        // Unlike the interest search, this filters on the event's new text,
                        // lowercased.
                        allGroupsPage.ShowFilteredAirportItems(e.NewTextValue?.ToLower());
                    }
                }
            }
        }

        /// <summary>
        /// async void with no await inside; the page model's ViewLoaded runs synchronously here.
        /// </summary>
        async void ViewLoaded(object sender, System.EventArgs e)
        {
            if (BindingContext is AllGroupsPageModel allGroupsPage)
            {
                allGroupsPage.ViewLoaded(sender, e);
            }
        }

        void AddAirportRequest(object sender, System.EventArgs e)
        {
            if (BindingContext is AllGroupsPageModel allGroupsPage)
            {
                allGroupsPage.AddAirportRequest(airportBeingAdded.Text);
                // The entry is cleared only when the page model handled the request; without a
                // matching BindingContext the typed name stays.
                airportBeingAdded.Text = string.Empty;
            } 
        }
    }
}
