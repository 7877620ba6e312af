using System.Reflection;
using Behaviors;
using BelbeVia.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BelbeVia.Partials {
    public partial class EventSessions : global::Xamarin.Forms.ContentView {
            /// <summary>
            /// Builds the view in code.
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
            private void InitializeComponent() {
                var inverter = new NegateBooleanConverter();
                var resources = new ResourceDictionary();

                var datePicker = new Picker();
                var timePicker = new Picker();
                var typePicker = new Picker();
                var stlControl = new StackLayout();
                var stlMain = new StackLayout();

                INameScope namescope = NameScope.GetNameScope(this) ?? new NameScope();
                NameScope.SetNameScope(this, namescope);
                namescope.RegisterName("control", this);
                if (this.StyleId == null) {
                    this.StyleId = "control";
                }
                namescope.RegisterName("pck_SelectedSessionDate", datePicker);
                if (datePicker.StyleId == null) {
                    datePicker.StyleId = "pck_SelectedSessionDate";
                }
                namescope.RegisterName("pck_SelectedSessionTime", timePicker);
                if (timePicker.StyleId == null) {
                    timePicker.StyleId = "pck_SelectedSessionTime";
                }
                namescope.RegisterName("pck_SelectedSessionType", typePicker);
                if (typePicker.StyleId == null) {
                    typePicker.StyleId = "pck_SelectedSessionType";
                }
                this.control = this;
                this.pck_SelectedSessionDate = datePicker;
                this.pck_SelectedSessionTime = timePicker;
                this.pck_SelectedSessionType = typePicker;

                this.Resources = resources;
                resources.Add("inverter", inverter);

                stlMain.Orientation = StackOrientation.Horizontal;

                // Session date
                var stlDateInner = new StackLayout();
                var stlSessionDate = new StackLayout {
                    Margin = new Thickness(4, 8),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 8
                };
                var dateTap = new TapGestureRecognizer();
                dateTap.Tapped += stlSessionDatePicker_Click;
                stlSessionDate.GestureRecognizers.Add(dateTap);
                stlSessionDate.Children.Add(new Label {
                    FontSize = 14,
                    Style = (Style)Application.Current.Resources["IconStyle"],
                    Text = "\uF160",
                    TextColor = (Color)Application.Current.Resources["neutral2Color"],
                    VerticalOptions = LayoutOptions.Center
                });
                var dateLabel = new Label { FontSize = 14 };
                dateLabel.SetBinding(Label.TextProperty, "SelectedSessionDateFormatted");
                dateLabel.TextColor = (Color)Application.Current.Resources["neutral2Color"];
                dateLabel.VerticalOptions = LayoutOptions.Center;
                stlSessionDate.Children.Add(dateLabel);
                stlSessionDate.Children.Add(new Label {
                    FontSize = 14,
                    Style = (Style)Application.Current.Resources["IconStyle"],
                    Text = "\uF0D7",
                    TextColor = (Color)Application.Current.Resources["neutral2Color"],
                    VerticalOptions = LayoutOptions.Center
                });
                stlDateInner.Children.Add(stlSessionDate);

                datePicker.IsVisible = false;
                datePicker.ItemDisplayBinding = new Binding("DateFormattedLong");
                datePicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Model.PickerScheduledDates", source: this));
                datePicker.SetBinding(Picker.SelectedItemProperty, "SelectedSessionDate");
                var dateBehavior = new EventHandlerBehavior();
                dateBehavior.SetValue(EventHandlerBehavior.EventNameProperty, "SelectedIndexChanged");
                var dateCommand = new InvokeCommandAction();
                dateCommand.SetBinding(InvokeCommandAction.CommandProperty, "SessionDateChangedCommand");
                var dateActions = new ActionCollection();
                dateActions.Add(dateCommand);
                dateBehavior.SetValue(BehaviorPropertiesBase.ActionsProperty, dateActions);
                datePicker.Behaviors.Add(dateBehavior);
                stlDateInner.Children.Add(datePicker);
                stlMain.Children.Add(stlDateInner);

                // Session time
                var stlTimeInner = new StackLayout();
                stlTimeInner.SetBinding(VisualElement.IsVisibleProperty, "HasMoreSessions");
                var stlSessionTime = new StackLayout {
                    Margin = new Thickness(4, 8),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 8
                };
                var timeTap = new TapGestureRecognizer();
                timeTap.Tapped += stlSessionTimePicker_Click;
                stlSessionTime.GestureRecognizers.Add(timeTap);
                stlSessionTime.Children.Add(new Label {
                    FontSize = 14,
                    Style = (Style)Application.Current.Resources["IconStyle"],
                    Text = "\uF160",
                    TextColor = (Color)Application.Current.Resources["neutral2Color"],
                    VerticalOptions = LayoutOptions.Center
                });
                var timeLabel = new Label { FontSize = 14 };
                timeLabel.SetBinding(Label.TextProperty, "SelectedSessionTimeFormatted");
                timeLabel.TextColor = (Color)Application.Current.Resources["neutral2Color"];
                timeLabel.VerticalOptions = LayoutOptions.Center;
                stlSessionTime.Children.Add(timeLabel);
                stlSessionTime.Children.Add(new Label {
                    FontSize = 14,
                    Style = (Style)Application.Current.Resources["IconStyle"],
                    Text = "\uF0D7",
                    TextColor = (Color)Application.Current.Resources["neutral2Color"],
                    VerticalOptions = LayoutOptions.Center
                });
                stlTimeInner.Children.Add(stlSessionTime);

                timePicker.IsVisible = false;
                timePicker.ItemDisplayBinding = new Binding("ScheduleTimeFormatted");
                timePicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Model.PickerScheduledTimes", source: this));
                timePicker.SetBinding(Picker.SelectedItemProperty, "SelectedSessionTime");
                var timeBehavior = new EventHandlerBehavior();
                timeBehavior.SetValue(EventHandlerBehavior.EventNameProperty, "SelectedIndexChanged");
                var timeCommand = new InvokeCommandAction();
                timeCommand.SetBinding(InvokeCommandAction.CommandProperty, "SessionTimeChangedCommand");
                var timeActions = new ActionCollection();
                timeActions.Add(timeCommand);
                timeBehavior.SetValue(BehaviorPropertiesBase.ActionsProperty, timeActions);
                timePicker.Behaviors.Add(timeBehavior);
                stlTimeInner.Children.Add(timePicker);
                stlMain.Children.Add(stlTimeInner);

                // Session type
                var stlTypeInner = new StackLayout();
                stlTypeInner.SetBinding(VisualElement.IsVisibleProperty, "HasMoreSessions");
                var stlSessionType = new StackLayout {
                    Margin = new Thickness(4, 8),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 8
                };
                var typeTap = new TapGestureRecognizer();
                typeTap.Tapped += stlSessionTypePicker_Click;
                stlSessionType.GestureRecognizers.Add(typeTap);
                stlSessionType.Children.Add(new Label {
                    FontSize = 14,
                    Style = (Style)Application.Current.Resources["IconStyle"],
                    Text = "\uF160",
                    TextColor = (Color)Application.Current.Resources["neutral2Color"],
                    VerticalOptions = LayoutOptions.Center
                });
                var typeLabel = new Label { FontSize = 14 };
                typeLabel.SetBinding(Label.TextProperty, "SelectedEventTypeFormatted");
                typeLabel.TextColor = (Color)Application.Current.Resources["neutral2Color"];
                typeLabel.VerticalOptions = LayoutOptions.Center;
                stlSessionType.Children.Add(typeLabel);
                stlSessionType.Children.Add(new Label {
                    FontSize = 14,
                    Style = (Style)Application.Current.Resources["IconStyle"],
                    Text = "\uF0D7",
                    TextColor = (Color)Application.Current.Resources["neutral2Color"],
                    VerticalOptions = LayoutOptions.Center
                });
                stlTypeInner.Children.Add(stlSessionType);

                typePicker.IsVisible = false;
                typePicker.ItemDisplayBinding = new Binding("EventTypeFormatted");
                typePicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Model.PickerEventTypes", source: this));
                typePicker.SetBinding(Picker.SelectedItemProperty, "SelectedEventType");
                var typeBehavior = new EventHandlerBehavior();
                typeBehavior.SetValue(EventHandlerBehavior.EventNameProperty, "SelectedIndexChanged");
                var sessionTypeCommand = new InvokeCommandAction();
                sessionTypeCommand.SetBinding(InvokeCommandAction.CommandProperty, "SessionTypeChangedCommand");
                var typeActions = new ActionCollection();
                typeActions.Add(sessionTypeCommand);
                typeBehavior.SetValue(BehaviorPropertiesBase.ActionsProperty, typeActions);
                typePicker.Behaviors.Add(typeBehavior);
                stlTypeInner.Children.Add(typePicker);
                stlMain.Children.Add(stlTypeInner);

                stlControl.Children.Add(stlMain);

                // Selected date heading
                var headingLabel = new Label { Margin = new Thickness(16, 8) };
                headingLabel.Style = (Style)Application.Current.Resources["Heading1LabelStyle"];
                headingLabel.SetBinding(Label.TextProperty, "SelectedSessionDateFormattedLong");
                headingLabel.TextColor = (Color)Application.Current.Resources["neutral1Color"];
                stlControl.Children.Add(headingLabel);

                // Sessions on the selected date
                var sessionStack = new StackLayout { Margin = new Thickness(16, 0) };
                sessionStack.SetBinding(BindableLayout.ItemsSourceProperty, "SessionsOnSelectedDate");
                var sessionTemplate = new DataTemplate(CreateScheduleItem);
                BindableLayout.SetItemTemplate(sessionStack, sessionTemplate);
                stlControl.Children.Add(sessionStack);

                this.Content = stlControl;
            }
    }
}
