/*
 * Publishes a toast request as a ShowToastEvent on Prism's event aggregator, and whatever
 * subscribes to that event decides how to show it. ShowToast copies every argument into a single
 * ToastEventModel, so omitted text arguments arrive as empty strings and omitted commands arrive
 * as null.
 */
using System;
using System.Windows.Input;
using BelbeVia.Enums;
using BelbeVia.Events;
using BelbeVia.Models.Infrastructure;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Essentials;

namespace BelbeVia.Infrastructure
{
    public class ToastService : IToastService
    {
        private readonly IEventAggregator _eventAggregator;
        public ToastService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// The cancellation token is only copied into the model; this method does not observe it
        /// itself.
        /// </summary>
        public void ShowToast(ToastType toastType, string title = "", string description = "", string leftButtonText = "", string rightButtonText = "", string icon = "", ICommand leftButtonCommand = null, ICommand rightButtonCommand = null, System.Threading.CancellationToken token =default)
        {
            var eventModel = new ToastEventModel
            {
                Title = title,
                Description = description,
                LeftButtonText = leftButtonText,
                RightButtonText = rightButtonText,
                Icon = icon,
                LeftButtonCommand = leftButtonCommand,
                RightButtonCommand = rightButtonCommand,
                Type = toastType,
                Token = token
            };

            _eventAggregator.GetEvent<ShowToastEvent>().Publish(eventModel);

        }
    }
}
