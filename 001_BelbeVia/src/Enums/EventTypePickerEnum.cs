/*
 * Picker choices for event format, with All placed as value 0 ahead of the two formats.
 */
namespace BelbeVia.Enums
{
    public enum EventTypePickerEnum
    {
        All,
        InPerson,
        VirtualEvent
    }
}
