// Stand-in for Behaviors.BehaviorPropertiesBase (Behaviors.Forms): a behavior holding Actions, sharing its view's BindingContext with them.
using System;
using Xamarin.Forms;

namespace Behaviors
{
    [ContentProperty(nameof(Actions))]
    public abstract class BehaviorPropertiesBase : Behavior<View>
    {
        public static readonly BindableProperty ActionsProperty =
            BindableProperty.Create(nameof(Actions), typeof(ActionCollection), typeof(BehaviorPropertiesBase),
                defaultValueCreator: b => new ActionCollection(),
                propertyChanged: (b, o, n) => ((BehaviorPropertiesBase)b).OnBindingContextChanged());

        public ActionCollection Actions
        {
            get => (ActionCollection)GetValue(ActionsProperty);
            set => SetValue(ActionsProperty, value);
        }

        protected View AssociatedObject { get; private set; }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
        }

        protected override void OnDetachingFrom(View bindable)
        {
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var action in Actions)
                if (action is BindableObject bindableAction)
                    bindableAction.BindingContext = BindingContext;
        }

        void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = AssociatedObject.BindingContext;
    }
}
