/*
 * Handles the taps and events of the event sessions view. The collapse and expand taps call
 * Collapse or Expand and swap which toggle button is visible. The wishlist and gift entries open a
 * popup, and when the popup reports creation they call the API and refresh the schedules view
 * model. The play buttons open a Vimeo id taken from the tapped button's binding context. The
 * Sessions_Collapsed and Sessions_Expanded events resize the wish box's bottom margin.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using BelbeVia.Common;
using Xamarin.Forms.Internals;
using System.Linq;
using BelbeVia.Models.Ui;
using BelbeVia.Pages;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventSessions : ContentView
    {
        public EventSignupState State { get; set; }

        public EventSessions()
        {
            InitializeComponent();
        }

        void CollapseExpandShow_OnTapped(object sender, EventArgs e)
        {
            // The outer and internal show taps lead to the same state: Collapse runs, the internal
            // show button is hidden and the outer hide button is shown.
            Collapse();
            InternalCollapseExpandShow.IsVisible = false;
            CollapseExpandHide.IsVisible = true;
        }

        void CollapseExpandHide_OnTapped(object sender, EventArgs e)
        {
            // Both hide taps mirror the show taps: Expand runs, the outer show button is hidden
            // and the internal hide button is shown.
            Expand();
            CollapseExpandShow.IsVisible = false;
            InternalCollapseExpandHide.IsVisible = true;
        }

        void InternalCollapseExpandShow_OnTapped(object sender, EventArgs e)
        {
            Collapse();
            InternalCollapseExpandShow.IsVisible = false;
            CollapseExpandHide.IsVisible = true;
        }

        void InternalCollapseExpandHide_OnTapped(object sender, EventArgs e)
        {
            Expand();
            CollapseExpandShow.IsVisible = false;
            InternalCollapseExpandHide.IsVisible = true;
        }

        public void OnCreateWishlistItem_Selected(object sender, EventArgs e)
        {
            PopupCreateWishlistItem popup = new PopupCreateWishlistItem();
            Navigation.PushPopupAsync(popup, true);

            // The handler runs only when the popup raises OnCreated, and its argument comes from
            // the popup.
            popup.OnCreated += (s, defaultMultiplierRecurring) =>
            {
                //Create wishlist item
                ApiCaller apiCaller = new ApiCaller(Navigation);
                apiCaller.CreateWishlistItem(Event, Event.Schedules.FirstOrDefault(), defaultMultiplierRecurring); //defaultMultiplierRecurring, because the results are through reference
            
                //Update UI
                Schedules.ViewModel.IsVisible = false;
                Schedules.ViewModel.IsVisible = true;
            };
        }

        public void OnCreateAdditionalGift_Selected(object sender, EventArgs e)
        {
            PopupCreateAdditionalGift popup = new PopupCreateAdditionalGift();
            Navigation.PushPopupAsync(popup, true);

            popup.OnCreated += async (s, priceByDonor) =>
            {
                //Create additional gift
                ApiCaller apiCaller = new ApiCaller(Navigation);
                // The reload is awaited after the post, so the schedules it fetches are read after
                // the price change has been sent.
                await apiCaller.PostPriceChangeAsync(Schedules.AdditionalPrice.Uid, priceByDonor);
                await apiCaller.GetSchedulesAsync(Schedules.ViewModel);
                
                //Update UI
                Schedules.ViewModel.IsVisible = false;
                Schedules.ViewModel.IsVisible = true;
            };
        }

        public void OnPlay_Selected(object sender, EventArgs e)
        {
            // If the sender is not an ImageButton, the cast yields null and reading BindingContext
            // throws.
            string vimeoId = (sender as ImageButton).BindingContext as string;

            // The check is against the text "null", not a null reference.
            if (vimeoId == "null")
                return;

            new ApiCaller(Navigation).OpenVimeoId(vimeoId);
        }

        public void OnTitlePlay_Selected(object sender, EventArgs e)
        {
            var ectx = (sender as ImageButton).BindingContext as EventDescription;

            if (ectx.VimeoId == "null")
                return;

            new ApiCaller(Navigation).OpenVimeoId(ectx.VimeoId);
        }

        public void Sessions_Collapsed(System.Object sender, System.EventArgs e)
        {
            // The margin is only changed when WishBox exists. Collapsing sets a top margin of 10
            // and a bottom margin of 0.
            if(WishBox != null)
                WishBox.Margin = new Thickness(0, 10, 0, 0);
        }

        public void Sessions_Expanded(System.Object sender, System.EventArgs e)
        {
            // Expanding keeps the top margin of 10 and adds a bottom margin of 280.
            if(WishBox != null)
                WishBox.Margin = new Thickness(0, 10, 0, 280);
        }
    }
}
