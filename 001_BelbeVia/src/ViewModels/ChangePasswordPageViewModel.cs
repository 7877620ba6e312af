/*
 * Backs a change-password page: it holds the old and new password as validated inputs, lights
 * three password-rule indicators as the new password is typed, and sends both values to the
 * authentication service on save. The view's text-change commands recolor the rules and make the
 * save command re-query FieldsValid, so saving is enabled only while both inputs report valid.
 * Save and cancel share the base IsBusy flag as a guard, so a second tap while one is running
 * returns at once. Save navigates back only when the request succeeds; cancel always tries to.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Enums;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Validation;
using Prism.Navigation;
using Xamarin.Forms;
using System.Text.RegularExpressions;

namespace BelbeVia.ViewModels;

public class ChangePasswordPageViewModel : BaseViewModel
{
    private readonly IAuthenticationService _authenticationService;
    private readonly IToastService _toastService;
    private Validatable<string> _oldPassword;
    private Validatable<string> _newPassword;

    /// <summary>
    /// Each rule indicator starts in the neutral color. The resource lookup runs during
    /// construction, so Application.Current and the neutral5Color key must exist by then.
    /// </summary>
    private Color _passwordRuleOneColor =
        (Color) Application.Current.Resources["neutral5Color"];

    private Color _passwordRuleTwoColor =
        (Color) Application.Current.Resources["neutral5Color"];

    private Color _passwordRuleThreeColor =
        (Color) Application.Current.Resources["neutral5Color"];

    public ChangePasswordPageViewModel(
        INavigationService navigationService,
        IAuthenticationService authenticationService,
        IToastService toastService)
        : base(navigationService)
    {
        _authenticationService = authenticationService;
        _toastService = toastService;

        OldPassword = new Validatable<string>();
        NewPassword = new Validatable<string>();

        // Both inputs carry the same PasswordValidation, and FieldsValid combines their IsValid
        // results.
        OldPassword.Validations.Add(new PasswordValidation());
        NewPassword.Validations.Add(new PasswordValidation());

        PasswordTextChangedCommand = new Command(
            () => { ExecutePasswordTextChangedCommand(); });

        OldPasswordTextChangedCommand = new Command(
            () => { ExecuteOldPasswordTextChangedCommand(); });

        // The second lambda is the CanExecute check. A Xamarin.Forms Command only re-evaluates it
        // when ChangeCanExecute is called, which both text-change handlers do.
        SaveCommand = new Command(async () => { await ExecuteSaveCommand(); },
            () => FieldsValid);

        CancelCommand =
            new Command(async () => { await ExecuteCancelCommand(); });
    }

    public ICommand PasswordTextChangedCommand { get; }
    public ICommand OldPasswordTextChangedCommand { get; }
    public ICommand SaveCommand { get; }
    public ICommand CancelCommand { get; }

    public Validatable<string> OldPassword
    {
        get => _oldPassword;
        set
        {
            SetProperty(ref _oldPassword, value);
        }
    }

    public Validatable<string> NewPassword
    {
        get => _newPassword;
        set
        {
            SetProperty(ref _newPassword, value);
        }
    }

    public Color PasswordRuleOneColor
    {
        get => _passwordRuleOneColor;
        set
        {
            SetProperty(ref _passwordRuleOneColor, value);
        }
    }

    public Color PasswordRuleTwoColor
    {
        get => _passwordRuleTwoColor;
        set
        {
            SetProperty(ref _passwordRuleTwoColor, value);
        }
    }

    public Color PasswordRuleThreeColor
    {
        get => _passwordRuleThreeColor;
        set
        {
            SetProperty(ref _passwordRuleThreeColor, value);
        }
    }

    private bool FieldsValid => OldPassword.IsValid && NewPassword.IsValid;

    private async Task ExecuteSaveCommand()
    {
        // IsBusy is set before the first await, so a second tap during the request returns here
        // instead of sending a second change request.
        if (IsBusy) return;
        IsBusy = true;
        App.Logger.Log("Triggered SaveCommand");
        try
        {
            ShowLoading = true;
            var result = await _authenticationService.ChangePassword(
                OldPassword.Value,
                NewPassword.Value);

            if (result.IsRequestSuccessful)
            {
                await NavigationService.GoBackAsync();
            }
            else
            {
                // On a failed request the page stays open and the service's response message is
                // shown as an error toast.
                _toastService.ShowToast(
                    ToastType.Error,
                    string.Empty,
                    result.ResponseMessage,
                    string.Empty,
                    string.Empty,
                    "\uf071");
            }
        }
        catch (Exception e)
        {
            // The exception is logged and swallowed, so the page stays open and no toast is shown.
            e.Log();
        }
        finally
        {
            // The finally block clears both flags on every path, so later saves are not blocked
            // and the loading state is hidden.
            IsBusy = false;
            ShowLoading = false;
        }
    }

    private void ExecuteOldPasswordTextChangedCommand()
    {
        (SaveCommand as Command)?.ChangeCanExecute();
    }

    /// <summary>
    /// Each rule is checked on its own against the current new-password text. For example,
    /// "abcdefg1" turns rule one (eight or more characters from letters, digits and -_.+!*) and
    /// rule three (a digit) to the accent color, while rule two (one of the listed symbols) stays
    /// neutral.
    /// </summary>
    private void ExecutePasswordTextChangedCommand()
    {
        // The IsNullOrEmpty test keeps null away from Regex.IsMatch, which throws on a null input.
        if (!string.IsNullOrEmpty(NewPassword.Value) &&
            Regex.IsMatch(NewPassword.Value, @"^[A-Za-z0-9-_.+!*]{8,}$"))
        {
            PasswordRuleOneColor =
                (Color) Application.Current.Resources["accentColor1"];
        }
        else
        {
            PasswordRuleOneColor =
                (Color) Application.Current.Resources["neutral5Color"];
        }

        if (!string.IsNullOrEmpty(NewPassword.Value) &&
            Regex.IsMatch(NewPassword.Value, @"[-@$_!%*#?.+&]+"))
        {
            PasswordRuleTwoColor =
                (Color) Application.Current.Resources["accentColor1"];
        }
        else
        {
            PasswordRuleTwoColor =
                (Color) Application.Current.Resources["neutral5Color"];
        }

        if (!string.IsNullOrEmpty(NewPassword.Value) &&
            Regex.IsMatch(NewPassword.Value, @"\d+"))
        {
            PasswordRuleThreeColor =
                (Color) Application.Current.Resources["accentColor1"];
        }
        else
        {
            PasswordRuleThreeColor =
                (Color) Application.Current.Resources["neutral5Color"];
        }

        (SaveCommand as Command)?.ChangeCanExecute();
    }

    private async Task ExecuteCancelCommand()
    {
        if (IsBusy) return;

        IsBusy = true;
        App.Logger.Log("Triggered CancelCommand");
        try
        {
            // ForceReload is cleared before the page is popped, and IsBusy is reset in finally
            // even if navigation throws.
            ForceReload = false;
            await NavigationService.GoBackAsync();
        }
        catch (Exception e)
        {
            e.Log();
        }
        finally
        {
            IsBusy = false;
        }
    }
}
