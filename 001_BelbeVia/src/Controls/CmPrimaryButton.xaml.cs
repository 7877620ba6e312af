/*
 * Shows a button-like view whose look comes from a ButtonType value and whose enabled state
 * follows a bound ICommand. Bindable properties hold the text, both icons, icon visibility, the
 * command and the style. Two change callbacks do the work. CommandChanged moves the
 * CanExecuteChanged subscription from the old command to the new one and sets lay.IsEnabled from
 * CanExecute(null). ButtonTypeChanged takes named Style and Color entries from
 * Application.Current.Resources and assigns them to lbl, iconLbl, iconLeftLbl and frame.
 */
using System;
using System.Windows.Input;
using BelbeVia.Enums;
using BelbeVia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BelbeVia.Controls
{ 
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CmPrimaryButton : ContentView
    {
        
        /// <summary>
        /// Defaults to an empty string and binds two-way by default; no change callback is
        /// registered, so setting Text runs no code in this class.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create(
           nameof(Text),
           typeof(string),
           typeof(CmPrimaryButton),
           string.Empty,
           BindingMode.TwoWay,
          propertyChanged: null);

        /// <summary>
        /// Every change runs CommandChanged, which keeps a single CanExecuteChanged subscription
        /// and refreshes the enabled state at once.
        /// </summary>
        public static BindableProperty CommandProperty
            = BindableProperty.Create(
               nameof(Command),
               typeof(ICommand),
               typeof(CmPrimaryButton),
               null,
               propertyChanged: CommandChanged);
        
        /// <summary>
        /// The default is ButtonType.None, and None has no case in ButtonTypeChanged, so a button
        /// left at the default gets no style assigned from this class.
        /// </summary>
        public static BindableProperty ButtonStyleProperty = BindableProperty.Create(
            nameof(ButtonStyle), 
            typeof(ButtonType),
            typeof(CmPrimaryButton), 
            ButtonType.None, 
            BindingMode.TwoWay,
            propertyChanged: ButtonTypeChanged);

        /// <summary>
        /// Neither visibility flag has a callback; both only store a value, which starts as false.
        /// </summary>
        public static BindableProperty IconVisibleProperty
            = BindableProperty.Create(
                nameof(IconVisible),
                typeof(bool),
                typeof(CmPrimaryButton),
                false);
        
        public static BindableProperty LeftIconVisibleProperty
            = BindableProperty.Create(
                nameof(LeftIconVisible),
                typeof(bool),
                typeof(CmPrimaryButton),
                false);
        
        public static BindableProperty LeftIconProperty = BindableProperty.Create(
            nameof(LeftIcon),
            typeof(string),
            typeof(CmPrimaryButton),
            string.Empty);

        /// <summary>
        /// RightIcon starts as a one-character string, while LeftIcon starts empty.
        /// </summary>
        public static BindableProperty RightIconProperty = BindableProperty.Create(
            nameof(RightIcon),
            typeof(string),
            typeof(CmPrimaryButton),
            "\uF061");

        public CmPrimaryButton()
        {
            InitializeComponent();
        }
        
        public string RightIcon
        {
            get => (string)GetValue(RightIconProperty);
            set => SetValue(RightIconProperty, value);
        }
        
        public string LeftIcon
        {
            get => (string)GetValue(LeftIconProperty);
            set => SetValue(LeftIconProperty, value);
        }
        
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public ButtonType ButtonStyle
        {
            get => (ButtonType)GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }

        public bool IconVisible
        {
            get => (bool)GetValue(IconVisibleProperty);
            set => SetValue(IconVisibleProperty, value);
        }
        
        public bool LeftIconVisible
        {
            get => (bool)GetValue(LeftIconVisibleProperty);
            set => SetValue(LeftIconVisibleProperty, value);
        }
        
        /// <summary>
        /// Static because BindableProperty callbacks are static; the instance is recovered from
        /// bindable.
        /// </summary>
        static void CommandChanged(
            BindableObject bindable,
            object oldValue,
            object newValue)
        {
            if (bindable is CmPrimaryButton button)
            {
                // Unsubscribing first stops a replaced command from still toggling this button
                // when its own CanExecute changes.
                if (oldValue is ICommand oldCommand)
                {
                    oldCommand.CanExecuteChanged -= button.CanExecuteChangedInvoked;
                }

                // The property already holds newValue here, so button.Command is the new command.
                // When it is null, nothing is subscribed and lay.IsEnabled keeps whatever value it
                // last had.
                if (button.Command != null)
                {
                    // CanExecute is read right away because CanExecuteChanged only reports later
                    // changes, and the current state would otherwise stay unknown until the first
                    // one.
                    button.lay.IsEnabled = button.Command.CanExecute(null);
                    button.Command.CanExecuteChanged += button.CanExecuteChangedInvoked;
                }
            }
        }

        /// <summary>
        /// Each key looked up below must exist in the application resources and hold the type it is
        /// cast to.
        /// </summary>
        private static void ButtonTypeChanged(BindableObject bindable,
            object oldValue,
            object newValue)
        {
            if (bindable is CmPrimaryButton button && newValue is ButtonType bType)
            {
                var resources = Application.Current.Resources;
                // No case resets what an earlier case set. For example, PrimaryDefault followed by
                // SecondaryDefault leaves iconLeftLbl with the white TextColor, because
                // SecondaryDefault never touches it.
                switch (bType)
                {
                    case ButtonType.PrimaryDefault:
                        button.lbl.Style = (Style)resources["PrimaryButtonLabelStyle"];
                        button.iconLbl.Style = (Style)resources["PrimaryButtonLabelStyle"];
                        button.frame.Style = (Style)resources["PrimaryButtonFrameStyle"];
                        
                        // These TextColor values are set directly on the elements, so they take
                        // precedence over any TextColor the styles assigned above set.
                        button.iconLeftLbl.TextColor = (Color) resources["whiteColor"];
                        button.lbl.TextColor = (Color) resources["whiteColor"];
                        button.iconLbl.TextColor = (Color) resources["whiteColor"];
                        break;

                    case ButtonType.PrimaryTransparent:
                        button.lbl.Style = 
                            (Style)resources["PrimaryTransparentButtonLabelStyle"];
                        button.iconLbl.Style = 
                            (Style)resources["PrimaryTransparentButtonLabelStyle"];
                        button.frame.Style = 
                            (Style)resources["PrimaryTransparentButtonFrameStyle"];
                        
                        button.iconLeftLbl.TextColor = (Color) resources["neutral1Color"];

                        break;
                    case ButtonType.SecondaryDefault:
                        button.lbl.Style = (Style)resources["SecondaryButtonLabelStyle"];
                        button.iconLbl.Style = (Style)resources["SecondaryButtonLabelStyle"];
                        button.frame.Style = (Style)resources["SecondaryButtonFrameStyle"];
                        break;
                    
                    case ButtonType.TertiaryDefault:
                        button.lbl.Style = (Style)resources["TertiaryNeutralButtonLabelStyle"];
                        button.iconLbl.Style = (Style)resources["TertiaryNeutralButtonLabelStyle"];
                        // Only this case gives iconLeftLbl a Style; the other cases change at most
                        // its TextColor.
                        button.iconLeftLbl.Style = (Style)resources["TertiaryNeutralButtonLabelStyle"];
                        button.frame.Style = (Style)resources["TertiaryNeutralButtonFrameStyle"];
                        break;
                    case ButtonType.TertiaryLink:
                        button.lbl.Style = (Style)resources["TertiaryLinkButtonLabelStyle"];
                        button.iconLbl.Style = (Style)resources["TertiaryLinkButtonLabelStyle"];
                        button.frame.Style = (Style)resources["TertiaryLinkButtonFrameStyle"];
                        break;
                    // iconLbl keeps whatever style and color an earlier assignment gave it,
                    // because this case does not set it.
                    case ButtonType.DeleteButton:
                        button.lbl.Style = (Style)resources["DeleteButtonLabelStyle"];
                        button.frame.Style = (Style)resources["DeleteButtonFrameStyle"];
                        
                        button.iconLeftLbl.TextColor = (Color) resources["accentColor6"];
                        break;
                }
            }
        }
        
        /// <summary>
        /// Each subscribed command raises this handler. The state is read from the sender, so an
        /// event whose sender is not an ICommand leaves lay.IsEnabled unchanged.
        /// </summary>
        void CanExecuteChangedInvoked(object sender, EventArgs e)
        {
            if (sender is ICommand cmd)
            {
                lay.IsEnabled = cmd.CanExecute(null);
            }
        }
    }}
