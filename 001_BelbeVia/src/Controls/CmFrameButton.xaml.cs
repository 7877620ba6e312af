/*
 * A reusable content view that exposes a label text, a command with its parameter, a left icon,
 * the icon's visibility and a background color as Xamarin.Forms bindable properties, so pages can
 * set or bind them from XAML. Each CLR property only reads or writes its static BindableProperty
 * through GetValue and SetValue, and the constructor loads the compiled XAML partial.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CmFrameButton : ContentView
    {
        /// <summary>
        /// Text binds TwoWay by default, so a change made on the control flows back to the bound
        /// source. Its default is an empty string, not null.
        /// </summary>
        public static BindableProperty TextProperty =
           BindableProperty.Create("Text", typeof(string), typeof(CmFrameButton), string.Empty, BindingMode.TwoWay);

        /// <summary>
        /// With nothing bound, Command stays null. Command and CommandParameter both bind OneWay,
        /// from the source to the control only.
        /// </summary>
        public static BindableProperty CommandProperty =
          BindableProperty.Create("Command", typeof(ICommand), typeof(CmFrameButton), default(ICommand), BindingMode.OneWay);

        public static BindableProperty CommandParameterProperty =
          BindableProperty.Create("CommandParameter", typeof(object), typeof(CmFrameButton), null, BindingMode.OneWay);

        public static BindableProperty LeftIconProperty =
          BindableProperty.Create("LeftIcon", typeof(string), typeof(CmFrameButton), string.Empty, BindingMode.OneWay);

        /// <summary>
        /// The color is stored as a string rather than a Color, with an empty default. No binding
        /// mode is passed, so the library default applies.
        /// </summary>
        public static BindableProperty BackColorProperty = BindableProperty.Create(
  "BackColor",
  typeof(string),
  typeof(CmFrameButton),
      string.Empty
);

        /// <summary>
        /// The default is true, so the left icon slot shows unless a page sets this to false.
        /// </summary>
        public static BindableProperty LeftIconVisibleProperty = BindableProperty.Create(
   "LeftIconVisible",
   typeof(bool),
   typeof(CmFrameButton),
       true
 );

        public CmFrameButton()
        {
            // Builds the child elements declared in the XAML half of this partial class.
            InitializeComponent();
        }

        public string LeftIcon
        {
            get { return (string)GetValue(LeftIconProperty); }
            set { SetValue(LeftIconProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public string BackColor
        {
            get { return (string)GetValue(BackColorProperty); }
            set { SetValue(BackColorProperty, value); }
        }

        public bool LeftIconVisible
        {
            get { return (bool)GetValue(LeftIconVisibleProperty); }
            set { SetValue(LeftIconVisibleProperty, value); }
        }
    }
}
