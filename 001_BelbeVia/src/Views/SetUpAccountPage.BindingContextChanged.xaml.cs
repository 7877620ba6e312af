/*
 * When its binding context becomes a CreateAccountFlowPageViewModel, the account set-up view
 * connects its controls to that view model in code rather than in XAML. The name, last name and
 * email fields share one pattern: the entry edits a sub-object's Value, its error label shows that
 * sub-object's FirstError and IsValid, and finishing the entry runs CheckDataCommand. The password
 * field runs a separate flow through its own commands and the rule label colours.
 */
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetUpAccountPage : ContentView
    {
        /// <summary>
        /// Holds the binding context cast to the flow view model, or null when the context is any
        /// other type.
        /// </summary>
        CreateAccountFlowPageViewModel _viewModel;
        public SetUpAccountPage()
        {
            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The 'as' cast gives null for any other context type, so no bindings are set then;
            // bindings set for an earlier view model context are not removed.
            _viewModel = BindingContext as CreateAccountFlowPageViewModel;
            if (_viewModel != null)
            {
                // These bindings name no source, so each path resolves against the control's
                // inherited BindingContext, the view model.
                LblSetUpAccountDescription.SetBinding(
                    Label.TextProperty,
                    nameof(_viewModel.SetUpAccDescription));
                // nameof yields only the last identifier, so this path becomes
                // "FirstName.FirstError", a property of the FirstName object.
                ErrorLblFirstName.SetBinding(
                    ErrorLabel.ErrorTextProperty,
                    $"{nameof(_viewModel.FirstName)}.{nameof(_viewModel.FirstName.FirstError)}");
                ErrorLblFirstName.SetBinding(
                    ErrorLabel.IsInvalidProperty,
                    $"{nameof(_viewModel.FirstName)}.{nameof(_viewModel.FirstName.IsValid)}");
                // TwoWay sends typed text back into FirstName.Value, where CheckDataCommand can
                // read it.
                EntryCreateAccountFirstname.SetBinding(InputKit.Controls.Entry.TextProperty, $"{nameof(_viewModel.FirstName)}.{nameof(_viewModel.FirstName.Value)}", BindingMode.TwoWay);
                EntryCreateAccountFirstname.SetBinding(
                      InputKit.Controls.Entry.CommandProperty,
                      nameof(_viewModel.CheckDataCommand));
                ErrorLblLastName.SetBinding(
                    ErrorLabel.ErrorTextProperty,
                    $"{nameof(_viewModel.LastName)}.{nameof(_viewModel.LastName.FirstError)}");
                ErrorLblLastName.SetBinding(
                    ErrorLabel.IsInvalidProperty,
                    $"{nameof(_viewModel.LastName)}.{nameof(_viewModel.LastName.IsValid)}");
                EntryCreateAccountLastname.SetBinding(InputKit.Controls.Entry.TextProperty, $"{nameof(_viewModel.LastName)}.{nameof(_viewModel.LastName.Value)}", BindingMode.TwoWay);
                EntryCreateAccountLastname.SetBinding(
                      InputKit.Controls.Entry.CommandProperty,
                      nameof(_viewModel.CheckDataCommand));
                ErrorLblEmail.SetBinding(
                     ErrorLabel.ErrorTextProperty,
                     $"{nameof(_viewModel.Email)}.{nameof(_viewModel.Email.FirstError)}");
                ErrorLblEmail.SetBinding(
                    ErrorLabel.IsInvalidProperty,
                    $"{nameof(_viewModel.Email)}.{nameof(_viewModel.Email.IsValid)}");
                EntryCreateAccountEmail.SetBinding(InputKit.Controls.Entry.TextProperty, $"{nameof(_viewModel.Email)}.{nameof(_viewModel.Email.Value)}", BindingMode.TwoWay);
                EntryCreateAccountEmail.SetBinding(
                      InputKit.Controls.Entry.CommandProperty,
                      nameof(_viewModel.CheckDataCommand));
                // This Text binding uses the property's default mode; completing the entry runs
                // NextCommand, and each edit runs PasswordTextChangedCommand.
                PasswordEntryCreateAccountPassword.SetBinding(InputKit.Controls.Entry.TextProperty, $"{nameof(_viewModel.Password)}.{nameof(_viewModel.Password.Value)}");
                PasswordEntryCreateAccountPassword.SetBinding(
                    InputKit.Controls.Entry.CommandProperty,
                    nameof(_viewModel.NextCommand));
                PasswordEntryCreateAccountPassword.SetBinding(
                    InputKit.Controls.Entry.TextChangedCommandProperty,
                    nameof(_viewModel.PasswordTextChangedCommand));
                // The password error label gets only IsInvalid bound; no error text path is set
                // for it.
                ErrorLabelPassword.SetBinding(
                    ErrorLabel.IsInvalidProperty,
                    $"{nameof(_viewModel.Password)}.{nameof(_viewModel.Password.IsValid)}");
                // Each password rule label takes its text colour from its own view model property.
                PasswordRuleLabelOne.SetBinding(Label.TextColorProperty, nameof(_viewModel.PasswordRuleOneColor));
                PasswordRuleLabelTwo.SetBinding(Label.TextColorProperty, nameof(_viewModel.PasswordRuleTwoColor));
                PasswordRuleLabelThree.SetBinding(Label.TextColorProperty, nameof(_viewModel.PasswordRuleThreeColor));
                // The social sign-in elements get the Facebook and Apple command bindings.
                LblSocialIOS.SetBinding(
                   TapGestureRecognizer.CommandProperty,
                   nameof(_viewModel.SignInWithFacebookCommand));
                BtnSignInWithApple.SetBinding(
                   TapGestureRecognizer.CommandProperty,
                   nameof(_viewModel.SignInWithAppleCommand));
            }
        }
    }
}
