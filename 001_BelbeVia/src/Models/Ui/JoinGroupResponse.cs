/*
 * Wraps the UserGroupStatus that a join request results in.
 */
using BelbeVia.Enums;

namespace BelbeVia.Models.Ui
{
    public class JoinGroupResponse
    {
        public UserGroupStatus Status { get; set; }
    }
}
