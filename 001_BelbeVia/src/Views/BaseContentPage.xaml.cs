/*
 * Hosts a page's content and title view inside the page's own layout and shows toast banners
 * published through Prism's event aggregator. The PageContent and TitleView callbacks move each
 * assigned view into a container of the page, while the other bindable properties only store
 * navigation-bar settings. OnAppearing subscribes ShowTask to ShowToastEvent and OnDisappearing
 * unsubscribes it, so toasts reach a page only while it is on screen. ShowTask waits behind any
 * toast already showing, then has SetToastStyle rebuild the banner from the event model, and
 * slides it in, holds it and slides it out. The two toast fields are shared by every overlapping
 * ShowTask call.
 */
using System;
using System.Threading.Tasks;
using Prism;
using Prism.Events;
using Xamarin.Forms;
using Prism.Ioc;
using Prism.Navigation.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using BelbeVia.Events;
using BelbeVia.Enums;
using BelbeVia.Helpers;
using BelbeVia.Models.Infrastructure;
using BelbeVia.ViewModels;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseContentPage : ContentPage
    {
        /// <summary>
        /// Defaults to transparent and has no change callback, so this class only stores the value.
        /// </summary>
        public static BindableProperty NavBarColorProperty =
            BindableProperty.Create(nameof(NavBarColor), typeof(Color), typeof(BaseContentPage), Color.Transparent,
                BindingMode.OneWay, propertyChanged: null);

        /// <summary>
        /// Setting this runs PageContentChanged, which moves the view into the page's own content
        /// container.
        /// </summary>
        public static BindableProperty PageContentProperty =
            BindableProperty.Create(nameof(PageContent), typeof(View), typeof(BaseContentPage), null,
                BindingMode.OneWay,
                propertyChanged: PageContentChanged);

        public static BindableProperty TitleViewProperty =
            BindableProperty.Create(nameof(TitleView), typeof(View), typeof(BaseContentPage), null,
                BindingMode.OneWay, propertyChanged: TitleViewChanged);

        public static BindableProperty RightIconProperty =
            BindableProperty.Create(nameof(RightIcon), typeof(string), typeof(BaseContentPage), null);

        public static BindableProperty NavBarBackgroundProperty =
            BindableProperty.Create(nameof(NavBarBackground), typeof(Brush), typeof(BaseContentPage), null);

        public static BindableProperty IsCustomTitleProperty =
            BindableProperty.Create(nameof(IsCustomTitle), typeof(bool), typeof(BaseContentPage), false);

        public static BindableProperty RightIconCommandProperty =
            BindableProperty.Create(nameof(RightIconCommand), typeof(System.Windows.Input.ICommand),
                typeof(BaseContentPage),
                null);

        /// <summary>
        /// Defaults to true, unlike the other flag here, which defaults to false.
        /// </summary>
        public static BindableProperty NotAuthorizedGoBackVisibleProperty =
            BindableProperty.Create(nameof(NotAuthorizedGoBackVisible), typeof(bool), typeof(BaseContentPage), true);

        /// <summary>
        /// Set to true once a banner has been built and false after it has slid away. Any other
        /// ShowTask call polls this flag before it shows its own toast.
        /// </summary>
        private bool _isToastShowing;
        /// <summary>
        /// One counter shared by all waiting ShowTask calls. It is reset only when a toast starts
        /// showing, so several waiters together use up the same limit of 10.
        /// </summary>
        private int _toastWaitCount;

        public BaseContentPage()
        {
            // Creates the named elements (toast, pageContent, titleView) that the property
            // callbacks and the toast code write into.
            InitializeComponent();
          
        }

        public bool NotAuthorizedGoBackVisible
        {
            set => SetValue(NotAuthorizedGoBackVisibleProperty, value);
            get => (bool)GetValue(NotAuthorizedGoBackVisibleProperty);
        }

        public System.Windows.Input.ICommand RightIconCommand
        {
            set => SetValue(RightIconCommandProperty, value);
            get => (System.Windows.Input.ICommand)GetValue(RightIconCommandProperty);
        }

        public bool IsCustomTitle
        {
            set => SetValue(IsCustomTitleProperty, value);
            get => (bool)GetValue(IsCustomTitleProperty);
        }

        public Brush NavBarBackground
        {
            set => SetValue(NavBarBackgroundProperty, value);
            get => (Brush)GetValue(NavBarBackgroundProperty);
        }

        public string RightIcon
        {
            set => SetValue(RightIconProperty, value);
            get => (string)GetValue(RightIconProperty);
        }

        public View TitleView
        {
            set => SetValue(TitleViewProperty, value);
            get => (View)GetValue(TitleViewProperty);
        }

        public View PageContent
        {    
            set => SetValue(PageContentProperty, value);
            get => (View)GetValue(PageContentProperty);
        }

        public Color NavBarColor
        {
            set => SetValue(NavBarColorProperty, value);
            get => (Color)GetValue(NavBarColorProperty);
        }

        protected override void OnAppearing()
        {
            // Unselected tabs subscribe to nothing, so only the visible tab receives toasts (a page
            // pushed on a tab is not a tab). base.OnAppearing is skipped as well in that case.
            if (BindingContext is BaseTabbedViewModel viewModel && !viewModel.IsSelected && (Parent as Xamarin.Forms.NavigationPage)?.RootPage == this)
            {
             
                return;
            }

          

           // The aggregator is looked up from the application container on every appearance
           // instead of being kept in a field.
           var eventAggregator = (IEventAggregator)Prism.PrismApplicationBase.Current.Container.Resolve(typeof(IEventAggregator));

            // The handler is the ShowTask method group, the same one that OnDisappearing passes to
            // Unsubscribe.
            eventAggregator.GetEvent<ShowToastEvent>().Subscribe(ShowTask);

            base.OnAppearing();
        }


        protected override void OnDisappearing()

        {
            var eventAggregator = (IEventAggregator)Prism.PrismApplicationBase.Current.Container.Resolve(typeof(IEventAggregator));

            // This runs even when OnAppearing returned early for an unselected tab, so it may try
            // to remove a subscription that was never added.
            eventAggregator.GetEvent<ShowToastEvent>().Unsubscribe(ShowTask);
            base.OnDisappearing();
        }

        /// <summary>
        /// A null or non-View value is ignored, so the previous content stays in place instead of
        /// being cleared.
        /// </summary>
        public static void PageContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            //The 'x:Reference' extension can't be used inside a 'ContentView' because it doesn't manage standard NavigationBar
            //So we inject directly the Content inside the root instead of a ContentView
            if (bindable is BaseContentPage content && newValue is View pageContent)
                content.pageContent.Content = pageContent;
        }

        /// <summary>
        /// As with PageContentChanged, a null value leaves the old title view shown.
        /// </summary>
        public static void TitleViewChanged(BindableObject bindable, object oldValue, object newValue)
        {
            //The 'x:Reference' extension can't be used inside a 'ContentView' because it doesn't manage standard NavigationBar
            //So we inject directly the Content inside the root instead of a ContentView
            if (bindable is BaseContentPage content && newValue is View titleView)
                content.titleView.Content = titleView;
        }

        /// <summary>
        /// Because this is async void, the publisher can't observe its failures, so every exception
        /// is caught and logged here. Worked example: when a toast arrives just as another starts,
        /// and no token is cancelled, the first stays about 4.2 s (50 + 400 + 3500 + 250 ms). The
        /// second polls ten times over 2.5 s and is then dropped.
        /// </summary>
        public async void ShowTask(ToastEventModel model)
        {
            try
            {
                // Poll every 250 ms while another toast is on screen. Once _toastWaitCount reaches 10, this
                // toast is dropped instead of shown.
                while (_isToastShowing)
                {
                    // The check comes before the increment, so one waiter makes at most ten 250 ms
                    // waits before it gives up.
                    if (_toastWaitCount >= 10)
                    {
                        return;
                    }

                    _toastWaitCount++;
                    await Task.Delay(250);
                }

                // The banner is rebuilt only after the wait loop, so the content of a toast on
                // screen is never replaced while it is showing.
                SetToastStyle(model);

                // The flag is set after SetToastStyle, so a failure while building the banner
                // leaves it false and later toasts are not blocked.
                _isToastShowing = true;
                _toastWaitCount = 0;
                await Task.Delay(50);
                // Slides the banner to 8 units below its layout position over 400 ms.
                await toast.TranslateTo(0, 8, 400);
                // The empty continuation completes normally even when the token is cancelled.
                // Cancelling therefore cuts the 3500 ms hold short and goes on to the hide
                // animation instead of jumping to the catch block.
                await Task.Delay(3500, model.Token).ContinueWith(x => { });
                // Moves the banner up by twice its own height over 250 ms, for example to -160 for
                // an 80-unit-high banner, which takes it well above its resting place.
                await toast.TranslateTo(0, -toast.Height * 2, 250);
                _isToastShowing = false;
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Builds a new grid for the toast element: an optional icon in column 0, and title,
        /// description and link labels stacked in column 1. It then colours the toast and the
        /// labels according to model.Type.
        /// </summary>
        private void SetToastStyle(ToastEventModel model)
        {
            // Column 0 is a fixed 36 units wide and matches the icon's WidthRequest. Column 1
            // takes the remaining width.
            Grid grid = new Grid
            {
                Margin = new Thickness(16),
                ColumnSpacing = 8,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = 36},
                    new ColumnDefinition {Width = GridLength.Star}
                }
            };
            
            // All five labels are created whatever the model holds, but each is attached only when
            // its text is non-empty. Colours are still set on labels that are never attached. A
            // missing resource key here throws, and ShowTask catches and logs that.
            Label icon = new Label()
            {
                Text = model.Icon,
                WidthRequest = 36,
                Style = (Style)Prism.PrismApplicationBase.Current.Resources["IconStyle"],
                VerticalOptions = LayoutOptions.Center,
                FontSize = 32
            };
                
            Label title = new Label
            {
                Text = model.Title,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)Prism.PrismApplicationBase.Current.Resources["Heading2LabelStyle"],
                Margin = new Thickness(4, 0, 0, 0),
                FontSize = 18,
                LineHeight = 1.2
            };
            Label description = new Label()
            {
                Text = model.Description,
                Margin = new Thickness(4, 4, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment =TextAlignment.Center,
                Style = (Style)Prism.PrismApplicationBase.Current.Resources["TitleDescriptionLabelStyle"],
            };
         
            Label leftButton =new Label()
            {
                Text = model.LeftButtonText,
                Style = (Style)Prism.PrismApplicationBase.Current.Resources["TertiaryLinkButtonLabelStyle"],
                Margin = new Thickness(0, 4, 4,4),
                GestureRecognizers = { new TapGestureRecognizer {Command = model.LeftButtonCommand} }
            };
            
            Label rightButton = new Label()
            {
                Text = model.RightButtonText,
                Style = (Style)Prism.PrismApplicationBase.Current.Resources["TertiaryLinkButtonLabelStyle"],
                Margin = new Thickness(10, 4, 4,4),
                
                GestureRecognizers = { new TapGestureRecognizer {Command = model.RightButtonCommand} }
            };
            
            // The icon stays in column 0 by default. Without an icon, the 36-unit column is still
            // reserved and stays empty.
            if (!string.IsNullOrEmpty(model.Icon))
            {
                grid.Children.Add(icon);
            }
            
            // Title and description stack with no spacing between them. Their own margins (4 units
            // above the description) give the only gap.
            StackLayout textStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Children =
                {
                }
            };
            
            if (!string.IsNullOrEmpty(model.Title))
            {
                textStackLayout.Children.Add(title);
            }
            
            if (!string.IsNullOrEmpty(model.Description))
            {
                textStackLayout.Children.Add(description);
            }
            
            // EndAndExpand pushes the links to the trailing edge of the text column.
            StackLayout linksRow = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Children =
                {
                }
            };
            if (!string.IsNullOrEmpty(model.LeftButtonText))
            {
                linksRow.Children.Add(leftButton);
            }

            if (!string.IsNullOrEmpty(model.RightButtonText))
            {
                linksRow.Children.Add(rightButton);
            }

            // The links row is added even when both button texts are empty, so it is always the
            // last child of the text stack.
            textStackLayout.Children.Add(linksRow);
            
            // Only the text stack is given column 1. The icon uses the default column 0.
            Grid.SetColumn(textStackLayout,1);
            grid.Children.Add(textStackLayout);
            
            // A type other than these three sets no colours. The toast keeps the background from
            // the previous toast, and the labels keep their style colours.
            switch (model.Type)
            {
                case ToastType.Success:
                    toast.BackgroundColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor3"];
                    title.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor1"];
                    icon.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor1"];
                    description.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor1"];
                    leftButton.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor1"];
                    rightButton.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor1"];
                    break;

                case ToastType.Error:
                    toast.BackgroundColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor7"];
                    title.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor6"];
                    icon.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor6"];
                    description.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor6"];
                    leftButton.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor6"];
                    rightButton.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor6"];
                    break;
                case ToastType.Warning:
                    toast.BackgroundColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor9"];
                    title.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor8"];
                    icon.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor8"];
                    description.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor8"];
                    leftButton.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor8"];
                    rightButton.TextColor = (Color)Prism.PrismApplicationBase.Current.Resources["accentColor8"];
                    break;
            }

            // Replaces the whole content of the toast element, so nothing from the previous
            // toast's grid remains.
            toast.Content = grid;
        }
    }
}
