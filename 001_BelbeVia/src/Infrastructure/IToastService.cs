/*
 * Shows a toast of a given ToastType; every text and the icon default to empty, both button
 * commands to null, and the token to CancellationToken.None.
 */
using BelbeVia.Enums;
using System.Threading;
using System.Windows.Input;

namespace BelbeVia.Infrastructure
{
    public interface IToastService
    {
        void ShowToast(ToastType toastType, string title = "", string message = "", string leftButtonText = "", string rightButtonText = "", string icon = "", ICommand leftButtonCommand = null, ICommand rightButtonCommand = null, CancellationToken token = default);
    }
}
