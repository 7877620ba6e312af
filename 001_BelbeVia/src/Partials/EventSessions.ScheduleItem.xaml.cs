/*
 * Builds one schedule row as a two-column grid whose start-time label and session list are bound
 * by property name to the grid's inherited binding context. Both views share one HasSessions
 * visibility binding, so an empty schedule hides the time and sessions together. Sessions render
 * through a bindable layout whose item template is built from the session and speaker-image
 * template methods.
 */
using System.Runtime.CompilerServices;
using BelbeVia.Models.Ui;
using Xamarin.Forms;

namespace BelbeVia.Partials
{
    public partial class EventSessions
    {
        private Grid CreateScheduleItem()
        {
            // The fixed 70-unit first column keeps start times aligned from row to row, and the
            // star column gives the sessions all remaining width.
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
            startTimeLabel.SetBinding(IsVisibleProperty, nameof(Models.Ui.EventSchedule.HasSessions));
            startTimeLabel.SetBinding(Label.TextProperty, nameof(Models.Ui.EventSchedule.ScheduleStartTimeFormatted));
            grid.Children.Add(startTimeLabel, 0, 0);

            var sessionsList = new StackLayout();
            sessionsList.SetBinding(BindableLayout.ItemsSourceProperty, nameof(Models.Ui.EventSchedule.Sessions));
            sessionsList.SetBinding(IsVisibleProperty, nameof(Models.Ui.EventSchedule.HasSessions));
            // Each item in Sessions is built by CreateSessionTemplate, so the
            // template inherits each session as its binding context.
            BindableLayout.SetItemTemplate(sessionsList, CreateSessionTemplate(CreateSpeakerImageTemplate()));

            var sessionsContainer = new StackLayout
            {
                Children = { sessionsList }
            };
            // The list is placed in column 1 through a wrapping StackLayout, next to the time
            // label in column 0 of row 0.
            grid.Children.Add(sessionsContainer, 1, 0);

            return grid;
        }
    }
}
