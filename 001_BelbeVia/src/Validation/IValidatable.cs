/*
 * Describes an object checked against a list of rules, collecting error messages and a validity
 * flag.
 */
using System.Collections.Generic;

namespace BelbeVia.Validation
{
    public interface IValidatable<T>
    {
        List<IValidationRule<T>> Validations { get; }

        List<string> Errors { get; set; }

        bool Validate();

        bool IsValid { get; set; }
    }
}
