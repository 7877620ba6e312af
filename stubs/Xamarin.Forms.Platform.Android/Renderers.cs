// Stand-in for Xamarin.Forms' Android renderer bases: a view group per element, created for it and its children, told when it changes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        global::Android.Views.View View { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        readonly Dictionary<Element, IVisualElementRenderer> childRenderers = new Dictionary<Element, IVisualElementRenderer>();

        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        public ViewGroup ViewGroup => this;

        VisualElement IVisualElementRenderer.Element => Element;

        global::Android.Views.View IVisualElementRenderer.View => this;

        // The view that holds the renderers of the element's children.
        internal virtual ViewGroup ChildContainer => this;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        /// <summary>
        /// SetElement takes a null element here and only detaches the renderer, while Xamarin.Forms
        /// throws ArgumentNullException for a null element.
        /// </summary>
        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                Detach(oldElement);
            Element = element;
            if (element != null)
            {
                Platform.SetRenderer(element, this);
                element.PropertyChanged += OnElementPropertyChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
            if (element != null)
            {
                element.ChildAdded += OnChildAdded;
                element.ChildRemoved += OnChildRemoved;
                foreach (var child in ((IElementController)element).LogicalChildren)
                    AddChildRenderer(child);
            }
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// This lays out no children, unlike the Xamarin.Forms renderer, which lays out the
        /// element's child renderers here.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b) => base.OnLayout(changed, l, t, r, b);

        void OnChildAdded(object sender, ElementEventArgs e) => AddChildRenderer(e.Element);

        void OnChildRemoved(object sender, ElementEventArgs e)
        {
            if (childRenderers.TryGetValue(e.Element, out var renderer))
            {
                childRenderers.Remove(e.Element);
                renderer.View.Parent?.RemoveView(renderer.View);
                renderer.Dispose();
            }
        }

        void AddChildRenderer(Element child)
        {
            if (!(child is VisualElement visual) || childRenderers.ContainsKey(child))
                return;
            var renderer = Platform.CreateRendererWithContext(visual, Context);
            childRenderers[child] = renderer;
            ChildContainer.AddView(renderer.View);
        }

        void Detach(TElement element)
        {
            element.PropertyChanged -= OnElementPropertyChanged;
            element.ChildAdded -= OnChildAdded;
            element.ChildRemoved -= OnChildRemoved;
            foreach (var renderer in childRenderers.Values)
            {
                renderer.View.Parent?.RemoveView(renderer.View);
                renderer.Dispose();
            }
            childRenderers.Clear();
            if (Platform.GetRenderer(element) == this)
                Platform.SetRenderer(element, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Detach(Element);
                Element = null;
            }
            base.Dispose(disposing);
        }
    }

    // The renderer of elements with no renderer of their own: a plain view group.
    public class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => default(TNativeView);

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            if (control != null)
                AddView(control);
        }

        // The native view is made when the first element arrives.
        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(CreateNativeControl());
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
    }
}
