using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Prism.Mvvm;

namespace BelbeVia.Validation
{
    /// <summary>
    /// Email validation.
    /// </summary>
    public class EmailValidation : IValidationRule<string>
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public EmailValidation(string validationMessage = "")
        {
            ValidationMessage = validationMessage;
        }

        /// <summary>
        /// Gets or sets the validation message.
        /// </summary>
        /// <value>The validation message.</value>
        public string ValidationMessage { get; set; }

        /// <summary>
        /// Checks the specified value.
        /// </summary>
        /// <returns><c>true</c>, if check was validated, <c>false</c> otherwise.</returns>
        public bool Check(string value)
        {
            // Null or empty fails before the pattern runs.
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            string pattern = @"^([\w\.\-\+]+)@([\w\-]+)((\.[\w\-]+)*(\.\w{2,}))$";

            Regex reg = new Regex(pattern);
            return reg.IsMatch(value);
        }
    }

    /// <summary>
    /// Password validation.
    /// </summary>
    /// <seealso cref="BelbeVia.Validation.IValidationRule{System.String}" />
    public class PasswordValidation : IValidationRule<string>
    {
        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="validationMessage">The validation message.</param>
        public PasswordValidation(string validationMessage = "")
        {
            ValidationMessage = validationMessage;
        }

        /// <summary>
        /// Gets or sets the validation message.
        /// </summary>
        /// <value>The validation message.</value>
        public string ValidationMessage { get; set; }

        /// <summary>
        /// Checks the specified value.
        /// </summary>
        /// <returns><c>true</c>, if check was validated, <c>false</c> otherwise.</returns>
        public bool Check(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // Needs at least one letter, one digit and one symbol from the lookahead set, with 8
            // or more characters from the final class. Spaces never match. "abc12345" fails for
            // lack of a symbol, and "abc1234!" passes.
            string pattern = @"^(?=.*[A-Za-z])(?=.*\d)(?=.*[-@$_!%*#?.+&])[A-Za-z\d-@$!%*#?_.+&]{8,}$";

            Regex reg = new Regex(pattern);
            return reg.IsMatch(value);
        }
    }

    /// <summary>
    /// Required validation.
    /// </summary>
    /// <seealso cref="BelbeVia.Validation.IValidationRule{System.String}" />
    public class RequiredValidation : IValidationRule<string>
    {
        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="validationMessage">The validation message.</param>
        public RequiredValidation(string validationMessage = "")
        {
            ValidationMessage = validationMessage;
        }

        /// <summary>
        /// Gets or sets the validation message.
        /// </summary>
        /// <value>The validation message.</value>
        public string ValidationMessage { get; set; }

        /// <summary>
        /// Checks the specified value.
        /// </summary>
        /// <returns><c>true</c>, if check was validated, <c>false</c> otherwise.</returns>
        public bool Check(string value)
        {
            // A string of only whitespace counts as present.
            return !string.IsNullOrEmpty(value);
        }
    }

    /// <summary>
    /// Validatable object.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Validatable<T> : BindableBase
    {
        private T _value;
        private bool _isValid;
        private List<string> _errors;

        /// <summary>
        /// .ctor
        /// </summary>
        public Validatable()
        {
            Validations = new List<IValidationRule<T>>();
            Errors = new List<string>();
            // Starts valid, so an untouched field shows no error before its first input.
            IsValid = true;
        }

        /// <summary>
        /// Gets the validations.
        /// </summary>
        /// <value>List of IValidationRule.</value>
        public List<IValidationRule<T>> Validations { get; }

        /// <summary>
        /// Gets the errors.
        /// </summary>
        /// <value>The Errors.</value>
        public List<string> Errors
        {
            get => _errors;
            // The change notification is raised under the name FirstError, the explicit name
            // argument, and not under Errors.
            set => SetProperty(ref _errors, value, nameof(FirstError));
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        /// <summary>
        /// Gets the first error.
        /// </summary>
        /// <value>The first error.</value>
        public string FirstError => Errors.FirstOrDefault()?.ToString();

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public T Value
        {
            get => _value;
            set
            {
                SetProperty(ref _value, value);
                // Validation runs on every assignment, even when SetProperty sees an equal value
                // and raises no change.
                IsValid = Validate();
            }
        }

        /// <summary>
        /// validate value
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            Errors.Clear();

            // With no rules, the error list is empty and the value is valid.
            IEnumerable<string> errors = Validations.Where(v => !v.Check(Value)).Select(v => v.ValidationMessage);

            // A new list is assigned so the setter raises a change. Clear on its own raises none.
            Errors = errors.ToList();
            IsValid = !Errors.Any();
            return IsValid;
        }
    }
}
