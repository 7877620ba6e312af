/*
 * A user's membership state in a group; NotJoined is 0, so an unset value reads as not joined.
 */
namespace BelbeVia.Enums
{
    public enum UserGroupStatus
    {
        NotJoined,
        WaitingApproval,
        Approved,
        Declined,
        Removed
    }
}
