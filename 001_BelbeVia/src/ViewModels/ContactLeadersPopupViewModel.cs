/*
 * Backs a popup that sends a typed message to the leaders of one group. OnNavigatedTo stores the
 * group id from the parameters. The send command posts the message through the groups service and
 * then closes the popup.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using Prism.Navigation;

namespace BelbeVia.ViewModels
{
	public class ContactLeadersPopupViewModel : BaseViewModel
	{
		private IGroupsService _groupsService;

		public ContactLeadersPopupViewModel(INavigationService navigationService, IGroupsService groupsService) : 
			base(navigationService)
		{
			_groupsService = groupsService;

			SendMessageCommand = new Xamarin.Forms.Command(async () =>
			{
				await ExecuteSendMessageCommand();
			});
		}

		#region -- Public properties --
		public ICommand SendMessageCommand { get; }

		string _message;
		public string Message
		{
			get => _message;
			set => SetProperty(ref _message, value);
		}
        #endregion
        int _groupId;
		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			// If the parameter is missing, TryGetValue leaves _groupId at 0 and that id is used
			// when sending.
			parameters.TryGetValue(Parameters.GroupId, out _groupId);
        }

        #region -- Private helpers --

		async Task ExecuteSendMessageCommand()
		{
			if (IsBusy)
				return;

			IsBusy = true;
			App.Logger.Log("Triggered SendMessageCommand");

			try
			{
				// An empty message neither sends nor closes the popup; the finally block still
				// clears IsBusy.
				if (string.IsNullOrEmpty(Message))
					return;
				await _groupsService.ContactLeaders(_groupId, Message);
				// The popup closes only after ContactLeaders completes; if it throws, the popup
				// stays open and the exception is logged.
				await NavigationService.GoBackAsync();
			}
			catch (Exception ex)
			{
				LoggerExtensions.Log(ex);
			}
			finally
			{
				IsBusy = false;
			}
		}

		#endregion
	}
}
