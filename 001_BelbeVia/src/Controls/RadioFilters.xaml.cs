/*
 * Renders a list of Filter objects as one row of mutually exclusive tap targets and reports the
 * chosen filter Id through a bindable command. Setting Filters rebuilds the whole Grid in
 * FiltersChanged. Each tap routes the item's Id to FilterSelected, which updates IsSelected on the
 * shared Filter objects and only then executes SelectionChangedCommand.
 */
using BelbeVia.Models.Ui;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioFilters : ContentView
    {
        /// <summary>
        /// Only assigning a new list reruns FiltersChanged; adding or removing items in the same
        /// List does not rebuild the row.
        /// </summary>
        public static BindableProperty FiltersProperty = BindableProperty.Create(nameof(Filters), typeof(List<Filter>), typeof(RadioFilters), null, BindingMode.TwoWay, propertyChanged: FiltersChanged);
        public static BindableProperty SelectionChangedCommandProperty = BindableProperty.Create(nameof(SelectionChangedCommand), typeof(System.Windows.Input.ICommand), typeof(RadioFilters), null, BindingMode.TwoWay, propertyChanged: FiltersChanged);

        public RadioFilters()
        {
            InitializeComponent();
        }

        public System.Windows.Input.ICommand SelectionChangedCommand
        {
            get => (System.Windows.Input.ICommand)this.GetValue(SelectionChangedCommandProperty);
            set => this.SetValue(SelectionChangedCommandProperty, value);
        }

        public List<Filter> Filters
        {
            get => (List<Filter>)this.GetValue(FiltersProperty);
            set => this.SetValue(FiltersProperty, value);
        }


        /// <summary>
        /// Leaves Content untouched when the new value is not a List&lt;Filter&gt;, so setting null
        /// keeps the previous grid on screen.
        /// </summary>
        static void FiltersChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as RadioFilters;

            if (control is null)
                return;

            //set children
            if (!(newValue is List<Filter> items))
                return;

            var grid = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["neutral10Color"],
                HeightRequest = 30,
                ColumnSpacing = 0,
            };

            for (int i = 0; i < items.Count; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var radioItem = new RadioFilterItem
                {
                    Text = items[i].Name,
                };
                // The item's IsSelected is bound to the Filter object itself, so FilterSelected
                // changes the model flags rather than the view.
                radioItem.SetBinding(RadioFilterItem.IsSelectedProperty, new Binding(nameof(BelbeVia.Models.Ui.Filter.IsSelected), source: items[i]));
                var radioItemColumn = i * 2; //multiplying per 2 just to get every second cell in Grid (others for lines (separators))
                Grid.SetColumn(radioItem, radioItemColumn);

                //click event
                radioItem.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Xamarin.Forms.Command<int>((id) => control.FilterSelected(id)),
                    CommandParameter = items[i].Id
                });

                grid.Children.Add(radioItem);

                // Separators go only between items: for 3 filters the grid gets 5 columns, with
                // items at 0, 2 and 4 and 1-unit separators at 1 and 3.
                if (i != items.Count - 1)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
                    var boxView = new BoxView
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(0, 8),
                        Color = (Color)Application.Current.Resources["blackColor"],
                    };
                    Grid.SetColumn(boxView, radioItemColumn + 1);
                    grid.Children.Add(boxView);
                }
            }
            // Replaces the previous grid, so old items and their tap recognizers are dropped on
            // each rebuild.
            control.Content = grid;
        }

        private void FilterSelected(int id)
        {
            // Tapping the filter that is already selected returns early, so the command fires only
            // when the selection changes.
            if (Filters.FirstOrDefault(x => x.Id == id).IsSelected)
                return;

            // Deselects every other filter and selects the tapped one before executing the
            // command, so the command sees the updated flags.
            Filters.ForEach(x => x.IsSelected = x.Id == id);
            SelectionChangedCommand?.Execute(id);
        }

    }
}
