/*
 * Displays a single past event as a reusable Xamarin.Forms view, exposing its image, view count,
 * name, interest tags, location and physical/virtual flags as bindable properties. Each property
 * wraps GetValue/SetValue on a static BindableProperty, so XAML bindings and data triggers can
 * read and observe it.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeVia.Models.Ui;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PastEventCard : ContentView
    {
        public PastEventCard()
        {
            // Builds the visual tree declared in the companion XAML, which is compiled ahead of
            // time because of the XamlCompilation attribute; this must run before any named child
            // element is used.
            InitializeComponent();
        }

        /// <summary>
        /// Registered with OneWay mode, so by default values flow from the binding source into the
        /// card and are never pushed back.
        /// </summary>
        public static BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(PastEventCard), null, BindingMode.OneWay);

        public ImageSource Image
        {
            get
            {
                return (ImageSource)GetValue(ImageProperty);
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        public static BindableProperty ViewsProperty =
            BindableProperty.Create(nameof(Views), typeof(int), typeof(PastEventCard), null, BindingMode.OneWay);

        public int Views
        {
            get
            {
                // The getter unboxes the stored object straight to int.
                return (int)GetValue(ViewsProperty);
            }
            set
            {
                SetValue(ViewsProperty, value);
            }
        }

        public static BindableProperty NameProperty =
            BindableProperty.Create(nameof(Name), typeof(string), typeof(PastEventCard), null, BindingMode.OneWay);

        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }
            set
            {
                SetValue(NameProperty, value);
            }
        }

        /// <summary>
        /// Stores the list reference only: assigning a new list raises a change notification, but
        /// adding or removing items in the same List&lt;Interest&gt; does not, since List&lt;T&gt;
        /// does not report collection changes.
        /// </summary>
        public static BindableProperty TagsProperty =
            BindableProperty.Create(nameof(Tags), typeof(List<Interest>), typeof(PastEventCard), null, BindingMode.OneWay);

        public List<Interest> Tags
        {
            get
            {
                return (List<Interest>)GetValue(TagsProperty);
            }
            set
            {
                SetValue(TagsProperty, value);
            }
        }

        public static BindableProperty LocationProperty =
            BindableProperty.Create(nameof(Location), typeof(string), typeof(PastEventCard), null, BindingMode.OneWay);

        public string Location
        {
            get
            {
                return (string)GetValue(LocationProperty);
            }
            set
            {
                SetValue(LocationProperty, value);
            }
        }

        /// <summary>
        /// IsPhysical and IsVirtual are separate properties, and nothing in this class stops both,
        /// or neither, from being true.
        /// </summary>
        public static BindableProperty IsPhysicalProperty =
            BindableProperty.Create(nameof(IsPhysical), typeof(bool), typeof(PastEventCard), null, BindingMode.OneWay);

        public bool IsPhysical
        {
            get
            {
                return (bool)GetValue(IsPhysicalProperty);
            }
            set
            {
                SetValue(IsPhysicalProperty, value);
            }
        }

        public static BindableProperty IsVirtualProperty =
            BindableProperty.Create(nameof(IsVirtual), typeof(bool), typeof(PastEventCard), null, BindingMode.OneWay);

        public bool IsVirtual
        {
            get
            {
                return (bool)GetValue(IsVirtualProperty);
            }
            set
            {
                SetValue(IsVirtualProperty, value);
            }
        }
    }
}
