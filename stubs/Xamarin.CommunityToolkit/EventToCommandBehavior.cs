// Stand-in for Xamarin.CommunityToolkit.Behaviors.EventToCommandBehavior: runs Command, with the event's args, each time the named event of the attached view fires.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior),
                propertyChanged: (b, o, n) => ((EventToCommandBehavior)b).Subscribe());

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        View view;
        EventInfo subscribedEvent;
        Delegate handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            view = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            Subscribe();
        }

        protected override void OnDetachingFrom(View bindable)
        {
            Unsubscribe();
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            view = null;
            base.OnDetachingFrom(bindable);
        }

        void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = view.BindingContext;

        void Subscribe()
        {
            Unsubscribe();
            if (view == null || string.IsNullOrEmpty(EventName))
                return;
            subscribedEvent = view.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: no event '{EventName}' on {view.GetType().Name}");
            handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(subscribedEvent.EventHandlerType, this);
            subscribedEvent.AddEventHandler(view, handler);
        }

        void Unsubscribe()
        {
            if (subscribedEvent != null)
                subscribedEvent.RemoveEventHandler(view, handler);
            subscribedEvent = null;
            handler = null;
        }

        /// <summary>
        /// The event's args are always the command parameter, because this stub has no
        /// CommandParameter or EventArgsConverter, unlike the toolkit's behavior.
        /// </summary>
        void OnEvent(object sender, EventArgs args)
        {
            var command = Command;
            if (command != null && command.CanExecute(args))
                command.Execute(args);
        }
    }
}
