using System.Runtime.CompilerServices;
using BelbeVia.Models.Ui;
using Xamarin.Forms;

namespace BelbeVia.Partials
{
    public partial class EventSessions
    {
        public static BindableProperty ModelProperty = BindableProperty.Create(
            propertyName: nameof(Model),
            returnType: typeof(EventScheduleModel),
            declaringType: typeof(EventSessions),
            defaultValue: null,
            BindingMode.OneWay);

        /// <summary>
        /// This builds one schedule row, with a 70-unit start-time column and sessions filling the
        /// rest. Its bindings resolve against the row's binding context.
        /// </summary>
        private Grid CreateScheduleItem()
        {
            var grid = new Grid
            {
                Margin = new Thickness(16, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(70) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var startTimeLabel = new Label
            {
                Margin = new Thickness(0, 6, 0, 0),
                Style = (Style)FindResource("AssistiveTextLabelStyleMuted"),
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Both the label and the session list bind IsVisible to HasSessions, so a start time
            // with no sessions shows nothing while its grid row still takes its margin.
            startTimeLabel.SetBinding(IsVisibleProperty, nameof(EventSchedule.HasSessions));
            startTimeLabel.SetBinding(Label.TextProperty, nameof(EventSchedule.ScheduleStartTimeFormatted));
            grid.Children.Add(startTimeLabel, 0, 0);

            var sessionsList = new StackLayout();
            sessionsList.SetBinding(BindableLayout.ItemsSourceProperty, nameof(EventSchedule.Sessions));
            sessionsList.SetBinding(IsVisibleProperty, nameof(EventSchedule.HasSessions));
            // Each item in Sessions is built by CreateSessionItem through this template, so the
            // template inherits each session as its binding context.
            BindableLayout.SetItemTemplate(sessionsList, new DataTemplate(CreateSessionItem));

            var sessionsContainer = new StackLayout
            {
                Children = { sessionsList }
            };
            grid.Children.Add(sessionsContainer, 1, 0);

            return grid;
        }

        /// <summary>
        /// Resources on this view are looked up first. Otherwise the application dictionary is
        /// used, whose indexer throws if the key is missing there too.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
