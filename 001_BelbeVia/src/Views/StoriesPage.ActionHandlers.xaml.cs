/*
 * Code-behind handlers for the stories page that pass button, text-change and refresh events to
 * the page's view model through the current property. Back first clears any selected story and
 * navigates only when none is selected. Typing searches only once the view model's search text
 * reaches three characters.
 */
using System;
using System.Runtime.CompilerServices;
using BelbeVia.ViewModels;
using Team.Quavozo.Inject;
using Team.Quavozo.Configuration;
using Team.Quavozo.Data;
using BelbeVia.Models.Ui;
using BelbeVia.Common.Models;
using BelbeVia.Common.Utilities;
using BelbeVia.Common.Data.Controllers;
using Prism.Navigation;
using BelbeVia.Common.Exceptions;
using BelbeVia.Models.Api.Request;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BelbeVia.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoriesPage : BaseContentPage {

        /// <summary>
        /// Null when the page's view model is any other type, and every handler below dereferences
        /// it without a check.
        /// </summary>
        private StoriesPageViewModel current => ViewModel as StoriesPageViewModel;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            searchEntry.Text = "";
        }
        private async void Add_Story(object sender, System.EventArgs e)
        {
            await current.GoToAddStory();
        }

        private async void GoBack(object sender, System.EventArgs e)
        {
            // A press with a story selected only deselects it; the next press performs the actual
            // back navigation.
            if (current.SelectedStory != null)
            {
                current.SelectedStory = null;
            }
            else
            {
                await current.Back();
            }
        }

        private async void Show_Related(object sender, System.EventArgs e)
        {
            await current.GoToNews();
        }

        private async void Search(object sender, System.EventArgs e)
        {
            await current.GoSearch();
        }

        private void Set_OrderingCommand(object sender, System.EventArgs e)
        {
                current.ShowOrderingActionSheet();
        }

        private async void Search_StoriesCommand(object sender, TextChangedEventArgs a)
        {
            // Checks the view model's SearchText, not the event arguments: "ab" does nothing,
            // "abc" runs a search.
            if(current.SearchText.Length >= 3)
                await current.Search();
        }

        private void Refresh(object sender, EventArgs e)
        {
            current.LoadStories();
        }
    }
}
