// Stand-in for Sharpnado.Tabs.ViewSwitcher: a Grid of stacked children that shows only the one at SelectedIndex (loading it first if it is a LazyView).
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class ViewSwitcher : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(ViewSwitcher), -1, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((ViewSwitcher)b).ShowSelected());

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            ShowSelected();
        }

        void ShowSelected()
        {
            for (var i = 0; i < Children.Count; i++)
            {
                var child = Children[i];
                var selected = i == SelectedIndex;
                if (selected && child is ILazyView lazyView)
                    lazyView.LoadView();
                child.IsVisible = selected;
            }
        }
    }
}
