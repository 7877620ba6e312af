// Stand-in for Plugin.InputKit.Shared.Controls.CheckBox: a plain box with a check mark; tapping it toggles IsChecked, and every change raises CheckChanged.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : ContentView
    {
        public enum CheckType
        {
            Check
        }

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CheckBox)b).OnIsCheckedChanged());

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox), Color.Default);

        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(CheckBox), Color.Default);

        /// <summary>
        /// Only stored; the drawing never reads it, unlike InputKit, which picks the icon by type.
        /// </summary>
        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(CheckType), typeof(CheckBox), CheckType.Check);

        readonly Label checkMark;

        public CheckBox()
        {
            var box = new BoxView { WidthRequest = 24, HeightRequest = 24 };
            box.SetBinding(BoxView.ColorProperty, new Binding(nameof(Color), source: this));
            checkMark = new Label { Text = "\u2713", IsVisible = false, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            checkMark.SetBinding(Label.TextColorProperty, new Binding(nameof(IconColor), source: this));
            Content = new Grid { Children = { box, checkMark } };

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsChecked = !IsChecked;
            GestureRecognizers.Add(tap);
        }

        public event EventHandler CheckChanged;

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public CheckType Type
        {
            get => (CheckType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        void OnIsCheckedChanged()
        {
            checkMark.IsVisible = IsChecked;
            CheckChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
