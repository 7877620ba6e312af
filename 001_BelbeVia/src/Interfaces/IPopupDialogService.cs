using System.Threading.Tasks;
using Prism.Navigation;

namespace BelbeVia.Interfaces
{
    public interface IPopupDialogService
    {
        /// <summary>
        /// When closePopupToRoot is true, every open popup is closed instead of just the top one.
        /// </summary>
        Task CloseAsync(INavigationParameters parameters, bool animate = true, bool closePopupToRoot = false);
        /// <summary>
        /// By default allowStacking is false, so a second popup is not stacked over an open one;
        /// navigation parameters are returned to the caller.
        /// </summary>
        Task<INavigationParameters> DisplayAsync(string name, INavigationParameters parameters, bool animate = true, bool allowStacking = false);
    }
}
