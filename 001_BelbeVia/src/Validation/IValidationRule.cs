/*
 * Defines one check on a value of type T with its failure message.
 */
namespace BelbeVia.Validation
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value);
    }
}
