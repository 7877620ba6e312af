// Stand-in for Sharpnado.Tabs.LazyView<TView>: a ContentView that creates its TView content the first time its ViewSwitcher shows it.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    interface ILazyView
    {
        void LoadView();
    }

    public class LazyView<TView> : ContentView, ILazyView
        where TView : View, new()
    {
        void ILazyView.LoadView()
        {
            if (Content == null)
                Content = new TView();
        }
    }
}
