namespace BelbeVia.Partials
{
    using BelbeVia.Models.Ui;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// EventFAQ partial view.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventFAQ : ContentView
    {
        /// <summary>
        /// Model property.
        /// </summary>
        public static BindableProperty ModelProperty = BindableProperty.Create(
            nameof(Model),
            typeof(EventFAQModel),
            typeof(EventFAQ),
            null,
            BindingMode.OneWay);

        /// <summary>
        /// Initializes a new instance of the <see cref="EventFAQ"/> class.
        /// </summary>
        public EventFAQ()
        {
            // The list binds to this view's own Model by reference, not to its BindingContext.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        public EventFAQModel Model
        {
            get => (EventFAQModel)this.GetValue(ModelProperty);
            // Going through SetValue raises the change notice that the XAML binding on Model.Items
            // listens to. A null Model leaves the list with no entries.
            set => this.SetValue(ModelProperty, value);
        }
    }
}
