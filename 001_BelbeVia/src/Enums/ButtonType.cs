/*
 * Button style variants; None comes first, so it is value 0 and the default of an unset field.
 */
namespace BelbeVia.Enums
{
    public enum ButtonType
    {
        None,
        PrimaryDefault,
        PrimaryTransparent,
        PrimaryInactive,
        SecondaryDefault,
        TertiaryDefault,
        TertiaryLink,
        TertiaryLeftIcon,
        DeleteButton
    }
}
