/*
 * Derives a popup page type from the Rg.Plugins.Popup PopupPage and adds no members of its own.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    public class PopUpBase : PopupPage
    {
        public PopUpBase()
        {
        }


    }

}
