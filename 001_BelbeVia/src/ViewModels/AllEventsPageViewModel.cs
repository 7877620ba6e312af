/*
 * Runs a paged list of upcoming or past events. A New navigation reads the category, sets the
 * title and loads the first page. Coming back from the ordering popup with a chosen ordering
 * reloads from page one. LoadData replaces Items and resets the paging state, and LoadMoreData
 * then appends further pages until the item count reaches the total the server reports. The four
 * navigation commands share the IsBusy flag, so a tap while one of them is running is ignored.
 */
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Interfaces;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using BelbeVia.Helpers;

namespace BelbeVia.ViewModels
{
	public class AllEventsPageViewModel : BaseViewModel
	{
		private IEventsService _eventsService;

		private string _name;

		private ObservableCollection<Event> _items;

		private int[] tagIds;

		/// <summary>
		/// Number of the last page fetched. LoadData resets it to 1, and LoadMoreData increments it
		/// before each request and decrements it again if that request fails.
		/// </summary>
		private int _pageNumber = 1;

		/// <summary>
		/// Total reported by the last response. LoadMoreData compares it with Items.Count: with a
		/// total of 25 and 20 items loaded it fetches the next page, and with 25 loaded it stops.
		/// </summary>
		private int _eventsTotal = 0;

		/// <summary>
		/// Stops a second LoadMoreData call from running while one is awaiting, which would advance
		/// _pageNumber twice and append pages out of order.
		/// </summary>
		private bool _loadMoreInProgress = false;

		private string _noDataText;

		private bool _isEmpty;

		private EventsType _type;

		/// <summary>
		/// Ordering sent with every request until the popup returns a different one.
		/// </summary>
		private string _currentOrdering = "NEWEST";

		public ICommand EventTappedCommand { get; }
		public ICommand LoadMoreCommand { get; }
		public ICommand NavigateToRegisterEvent { get; }
		public ICommand NavigateToEventDetailsCommand { get; }
		public ICommand SetOrderingCommand { get; }

		public string Name
		{
			get { return _name; }
			set { SetProperty(ref _name, value); }
		}

		public ObservableCollection<Event> Items
		{
			get { return _items; }
			set { SetProperty(ref _items, value); }
		}

		public string NoDataText
		{
			get { return _noDataText; }
			set { SetProperty(ref _noDataText, value); }
		}

		public bool IsEmpty
		{
			get { return _isEmpty; }
			set { SetProperty(ref _isEmpty, value); }
		}

		public string CurrentOrdering
		{
			get { return _currentOrdering; }
			set { SetProperty(ref _currentOrdering, value); }
		}

		/// <summary>
		/// Derived from _type, which is not set through SetProperty, so OnNavigatedTo raises this
		/// property's change notification itself.
		/// </summary>
		public bool IsUpcoming => _type == EventsType.Upcoming;

		public AllEventsPageViewModel(INavigationService navigationService, IEventsService eventsService) : base(navigationService)
		{
			_eventsService = eventsService;

			SetOrderingCommand = new Command(async () => await ExecuteSetOrderingCommand());

			EventTappedCommand = new Command<int>(async (eventId) => await ExecuteEventTappedCommand(eventId));

			LoadMoreCommand = new Command(async () => await LoadMoreData());

			NavigateToRegisterEvent = new Command<int>(async (id) => await ExecuteNavigateToRegisterEvent(id));

			NavigateToEventDetailsCommand = new Command<int>(async (id) => await ExecuteNavigateToEventDetailsCommand(id));
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			// On Back, data is reloaded only when the popup passed an ordering. The early return
			// skips both the analytics event and the category handling.
			if (parameters.GetNavigationMode() == NavigationMode.Back)
			{
				if (parameters.TryGetValue(Parameters.SelectedOrdering, out string selectedOrdering))
				{
					CurrentOrdering = selectedOrdering;
					LoadData().FireAndForget();
				}

				return;
			}

			App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.AllEventsPageOpened);

			if (parameters.GetNavigationMode() == NavigationMode.New)
			{
				// TryGetValue writes straight into _type. If the category is missing, neither the
				// title nor the data is loaded.
				if (parameters.TryGetValue(Parameters.SelectedCategory, out _type))
				{
					RaisePropertyChanged(nameof(IsUpcoming));

					if (_type == EventsType.Upcoming)
					{
						Name = "UPCOMING EVENTS";
					}
					else if (_type == EventsType.Past)
					{
						Name = "PAST EVENTS";
					}

					LoadData().FireAndForget();
				}
			}
		}

		private async Task LoadData()
		{
			try
			{
				ShowLoader = true;

				RequestResult<ListResponse<Event>> result = null;

				if (_type == EventsType.Upcoming)
				{
					result = await _eventsService.GetUpcomingEvents(tagIds, CurrentOrdering);
				}
				else if (_type == EventsType.Past)
				{
					result = await _eventsService.GetPastEvents(tagIds, CurrentOrdering);
				}

				// Result stays null when _type is neither Upcoming nor Past, and that case is
				// treated like a failed request.
				if (result == null || !result.IsRequestSuccessful)
				{
					ErrorLoadingData = true;
					return;
				}

				IsEmpty = !result.Data.Results.Any();
				// A new collection replaces the old one rather than being cleared, and paging
				// restarts at page 1 to match it.
				Items = new ObservableCollection<Event>(result.Data.Results);
				_pageNumber = 1;
				_eventsTotal = result.Data.Total;

				ErrorLoadingData = false;
			}
			catch (Exception ex)
			{
				ErrorLoadingData = true;
				ex.Log();
			}
			finally
			{
				ShowLoader = false;
			}
		}

		private async Task LoadMoreData()
		{
			if (_loadMoreInProgress)
			{
				return;
			}

			_loadMoreInProgress = true;

			try
			{
				// Reaching the total means there are no more pages, so no request is made.
				if (_eventsTotal == Items.Count)
				{
					return;
				}

				_pageNumber++;

				RequestResult<ListResponse<Event>> result = null;
				if (_type == EventsType.Upcoming)
				{
					result = await _eventsService.GetUpcomingEvents(tagIds, CurrentOrdering, _pageNumber);
				}
				else if (_type == EventsType.Past)
				{
					result = await _eventsService.GetPastEvents(tagIds, CurrentOrdering, _pageNumber);
				}

				if (result == null || !result.IsRequestSuccessful)
				{
					// Rolls back the increment so the next attempt asks for the same page again.
					_pageNumber--;
					return;
				}

				foreach (var @event in result.Data.Results)
				{
					Items.Add(@event);
				}
				// The total is refreshed from each page so the stop check follows the server's
				// current count.
				_eventsTotal = result.Data.Total;
			}
			catch (Exception ex)
			{
				ex.Log();
			}
			finally
			{
				_loadMoreInProgress = false;
			}
		}

		private async Task ExecuteEventTappedCommand(int eventId)
		{
			// Check and set of IsBusy happen before the first await, so a second tap that arrives
			// during navigation returns here.
			if (IsBusy)
			{
				return;
			}
			IsBusy = true;

			App.Logger.Log($"Triggered EventTappedCommand");

			try
			{
				var navigationParams = new NavigationParameters
				{
					{Parameters.EventId, eventId}
				};
				await NavigationService.NavigateAsync(Pages.EventDetailsPage, navigationParams);
			}
			catch (Exception ex)
			{
				ex.Log();
			}
			finally
			{

				IsBusy = false;
			}
		}

		private async Task ExecuteSetOrderingCommand()
		{
			if (IsBusy)
			{
				return;
			}
			IsBusy = true;

			App.Logger.Log($"Triggered SetOrderingCommand");

			try
			{
				// Passes the current ordering to the popup. The choice comes back through the Back
				// branch of OnNavigatedTo.
				var navigationParams = new NavigationParameters
				{
					{Parameters.SelectedOrdering, CurrentOrdering}
				};
				await NavigationService.NavigateAsync(Pages.SelectOrderingPopup, navigationParams);
			}
			catch (Exception ex)
			{
				ex.Log();
			}
			finally
			{
				IsBusy = false;
			}
		}

		private async Task ExecuteNavigateToEventDetailsCommand(int id)
		{
			if (IsBusy)
			{
				return;
			}
			IsBusy = true;

			App.Logger.Log($"Triggered NavigateToEventDetailsCommand");

			try
			{
				NavigationParameters navigationParams = new NavigationParameters
				{
					{Parameters.EventId, id}
				};

				// Opens the same page with the same parameter as EventTappedCommand.
				await NavigationService.NavigateAsync(Pages.EventDetailsPage, navigationParams);
			}
			catch (Exception ex)
			{
				ex.Log();
			}
			finally
			{
				IsBusy = false;
			}
		}
		private async Task ExecuteNavigateToRegisterEvent(int id)
		{
			if (IsBusy)
			{
				return;
			}
			IsBusy = true;

			App.Logger.Log($"Triggered NavigateToRegisterEvent");

			try
			{

				// GoToPricingTab is added to the same EventDetailsPage navigation used by the
				// details commands.
				NavigationParameters navigationParams = new NavigationParameters
				{
					{Parameters.EventId, id},
					{Parameters.GoToPricingTab, true}
				};

				await NavigationService.NavigateAsync(Pages.EventDetailsPage, navigationParams);
			}
			catch (Exception ex)
			{
				ex.Log();
			}
			finally
			{
				IsBusy = false;
			}
		}
	}
}
