/*
 * Shows popup pages through Prism navigation and lets callers await a result that arrives when the
 * popup is closed. DisplayAsync stores a TaskCompletionSource per popup name in a static
 * dictionary, navigates to the page, and awaits that source. CloseAsync completes one or all of
 * those sources with its own parameters and navigates back. A flag guarded by a lock turns away
 * any display or close that starts while another is in progress, and both methods log failures
 * rather than throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace BelbeVia.Services
{
    public class PopupDialogService : IPopupDialogService
    {
        /// <summary>
        /// Static, so open popups are shared by every instance of the service; keyed by page name,
        /// so only one popup per name can be open at a time.
        /// </summary>
        private static readonly IDictionary<string, TaskCompletionSource<INavigationParameters>> Popups =
            new Dictionary<string, TaskCompletionSource<INavigationParameters>>();

        public PopupDialogService(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        private INavigationService _navigationService;
        private bool _isPopupDisplayOrCloseInProgress;
        private readonly object _displayLock = new object();

        public async Task<INavigationParameters> DisplayAsync(string name, INavigationParameters parameters,
            bool animate = true, bool allowStacking = false)
        {
            try
            {
                // Unlocked check for a quick exit, repeated under the lock before the flag is
                // claimed so that two callers cannot both pass.
                if(_isPopupDisplayOrCloseInProgress) return null;
                lock (_displayLock)
                {
                    if (_isPopupDisplayOrCloseInProgress) return null;
                    _isPopupDisplayOrCloseInProgress = true;
                }

                if (!allowStacking)
                {
                    lock (_displayLock)
                    {
                        if (Popups.Any()) return null;
                    }
                }

                // When no PopupPage type in the executing assembly has this name, First throws,
                // and the outer catch logs the exception and returns null.
                if (!TryGetPopupType(name, out var _)) return null;
                if (Popups.ContainsKey(name)) return null;
                var tcs = new TaskCompletionSource<INavigationParameters>();
                Popups.Add(name, tcs);
                try
                {
                    var result = await _navigationService.NavigateAsync(name, parameters);
                    if (!result.Success)
                    {
                        Popups.Remove(name);
                        return null;
                    }
                }
                catch
                {
                    Popups.Remove(name);
                    throw;
                }
                // Cleared before awaiting the result because CloseAsync is what completes tcs;
                // with the flag still set, CloseAsync would return early and this await would not
                // finish.
                _isPopupDisplayOrCloseInProgress = false;
                return await tcs.Task;
            }
            catch (Exception ex)
            {
               ex.Log();
                return null;
            }
            finally { lock (_displayLock) { _isPopupDisplayOrCloseInProgress = false;} }
        }

        public async Task CloseAsync(INavigationParameters parameters, bool animate = true, bool closeAll = false)
        {
            try
            {
                if (_isPopupDisplayOrCloseInProgress) return;
                lock (_displayLock)
                {
                    if (_isPopupDisplayOrCloseInProgress) return;
                    _isPopupDisplayOrCloseInProgress = true;
                }
                
                if (closeAll)
                {
                    foreach (var popup in Popups.Reverse())
                    {
                        // Each pending DisplayAsync caller resumes with the same parameters.
                        popup.Value.SetResult(parameters);
                    }

                    Popups.Clear();
                    await _navigationService.ClearPopupStackAsync(parameters, animate);
                }
                else
                {
                    // Closes the most recent entry; with no popup open, Last throws and the
                    // exception is only logged.
                    var popup = Popups.Last();
                    if (!Popups.Remove(popup.Key)) throw new Exception("Popup doesnt exist");
                    await _navigationService.GoBackAsync(parameters);

                    // Set after GoBackAsync so that the awaiting caller resumes only once the
                    // popup has been navigated away from.
                    popup.Value.SetResult(parameters);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally { lock (_displayLock) { _isPopupDisplayOrCloseInProgress = false;} }
        }

        private static bool TryGetPopupType(string popupClassName, out Type type)
        {
            var assembly = Assembly.GetExecutingAssembly();
            type = assembly.GetTypes()
                .Where(typeof(PopupPage).IsAssignableFrom)
                .First(t => t.Name == popupClassName);
            return type != null;
        }
    }
}
