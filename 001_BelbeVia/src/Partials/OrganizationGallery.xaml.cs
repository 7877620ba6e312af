/*
 * Backs a gallery view whose XAML binds to an OrganizationDetails model plus website-opening and
 * like commands, all supplied through bindable properties so a parent page can bind them; it also
 * derives a 16:9 height from the screen width.
 */
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

using Plugin.InputKit.Shared.Controls;
using BelbeVia.Models.Ui;


namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrganizationGallery : ContentView
    {
        /// <summary>
        /// Pixel width divided by density gives device-independent units, then scaled to 16:9; e.g.
        /// 1080 px at density 3 gives 360, so 360 / 16 * 9 = 202.5.
        /// </summary>
        private double VideoHeightInRatio => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 16 * 9;

        private bool _isPortrait = true;

        public OrganizationGallery()
        {
            // Loads the compiled XAML, so named child elements exist only after this call.
            InitializeComponent();
        }

        /// <summary>
        /// No default value is given, so Model reads as null until something sets or binds it.
        /// </summary>
        public static BindableProperty ModelProperty =
            BindableProperty.Create(nameof(Model), typeof(OrganizationDetails), typeof(OrganizationGallery));

        public OrganizationDetails Model
        {
            get => (OrganizationDetails)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }


        public static BindableProperty OpenWebsiteCommandProperty =
            BindableProperty.Create(nameof(OpenWebsiteCommand), typeof(ICommand), typeof(OrganizationGallery));

        /// <summary>
        /// Null unless the parent binds a command.
        /// </summary>
        public ICommand OpenWebsiteCommand
        {
            get => (ICommand)GetValue(OpenWebsiteCommandProperty);
            set => SetValue(OpenWebsiteCommandProperty, value);
        }


        public static BindableProperty LikeCommandProperty =
            BindableProperty.Create(nameof(LikeCommand), typeof(ICommand), typeof(OrganizationGallery));

        /// <summary>
        /// Null unless the parent binds a command.
        /// </summary>
        public ICommand LikeCommand
        {
            get => (ICommand)GetValue(LikeCommandProperty);
            set => SetValue(LikeCommandProperty, value);
        }
    }
}
