using System;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccountFlowPage : BaseContentPage
    {
        //Properties, binding
        #region PROPERTIES

        public static BindableProperty SelectedPageProperty =
            BindableProperty.Create("SelectedPage", typeof(int), typeof(CreateAccountFlowPage), -1, BindingMode.OneWay, null,
                SelectedPageChanged);

        public int SelectedPage
        {
            get => (int)GetValue(SelectedPageProperty);
            set => SetValue(SelectedPageProperty, value);
        }
        #endregion


        //override methods
        #region OVERRIDE METHODS
        public CreateAccountFlowPage()
        {
            InitializeComponent();
            // Binds to the same AccountCreationStep as the view switcher, so the bar follows every
            // step change.
            this.SetBinding(SelectedPageProperty, "AccountCreationStep");
        }

        /// <summary>
        /// Returning true stops the platform from popping the page, so the hardware back button
        /// acts like the back arrow and goes through GoBackCommand.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (BindingContext is CreateAccountFlowPageViewModel context)
            {
                context.GoBackCommand.Execute(null);
            }
            return true;
        }
        #endregion


        //Events
        #region EVENTS
        static void SelectedPageChanged(BindableObject bindable, object oldValue,
            object newValue)
        {

            // The page check keeps the bar from being sized for an index past the last step; the
            // default -1 passes and gives zero fill.
            if (bindable is CreateAccountFlowPage flowPage && newValue is int page && page < flowPage.content.Children.Count)
            {
                //Account for account creation process with and without notifications
                var total = flowPage.content.Children.Count;
                if (flowPage.BindingContext is CreateAccountFlowPageViewModel context && !context.AllowNotificationsButtonVisible)
                {
                    total--;
                }
                // Step index is zero-based, so the current step counts as done: with 4 children
                // and notifications hidden (total 3), step 1 gives 2/3 filled. The last step still shows
                // when notifications are off and can no longer be asked for (button hidden): it is full.
                var percentage = Math.Min(1, (page + 1) / (double)total);
                flowPage.progressGrid.ColumnDefinitions[0].Width = new GridLength(percentage, GridUnitType.Star);
                flowPage.progressGrid.ColumnDefinitions[1].Width = new GridLength(1 - percentage, GridUnitType.Star);
            }


        }
        #endregion
    }
}
