// Stand-in for Behaviors.EventHandlerBehavior (Behaviors.Forms): runs its Actions each time the named event of the attached view fires.
using System;
using System.Reflection;
using Xamarin.Forms;

namespace Behaviors
{
    public class EventHandlerBehavior : BehaviorPropertiesBase
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventHandlerBehavior),
                propertyChanged: (b, o, n) => ((EventHandlerBehavior)b).Subscribe());

        EventInfo subscribedEvent;
        Delegate handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            Subscribe();
        }

        protected override void OnDetachingFrom(View bindable)
        {
            Unsubscribe();
            base.OnDetachingFrom(bindable);
        }

        void Subscribe()
        {
            Unsubscribe();
            if (AssociatedObject == null || string.IsNullOrEmpty(EventName))
                return;
            subscribedEvent = AssociatedObject.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{nameof(EventHandlerBehavior)}: no event '{EventName}' on {AssociatedObject.GetType().Name}");
            handler = typeof(EventHandlerBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(subscribedEvent.EventHandlerType, this);
            subscribedEvent.AddEventHandler(AssociatedObject, handler);
        }

        void Unsubscribe()
        {
            if (subscribedEvent != null)
                subscribedEvent.RemoveEventHandler(AssociatedObject, handler);
            subscribedEvent = null;
            handler = null;
        }

        void OnEvent(object sender, EventArgs args)
        {
            foreach (var action in Actions)
                action.Execute(sender, args);
        }
    }
}
