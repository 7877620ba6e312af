/*
 * Login outcomes: Success to AccountLocked take 0 to 3, and OtherError is fixed at 9, so numbers 4
 * to 8 have no name.
 */
namespace BelbeVia.Enums
{
    public enum LoginResult
    {
        Success,
        InvalidUsernameOrPassword,
        EmailUnconfirmed,
        AccountLocked,
        OtherError = 9
    }
}
