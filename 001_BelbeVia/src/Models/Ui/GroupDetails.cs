/*
 * Group with description and privacy text; the description is shown when Status is Approved or
 * DisplayDescriptionToNonMembers is set.
 */
namespace BelbeVia.Models.Ui
{
    public class GroupDetails : Group
    {
        public string Description { get; set; }
        public bool DisplayDescriptionToNonMembers { get; set; }

        public bool ShowDescription
        {
            get { return Status == Enums.UserGroupStatus.Approved || DisplayDescriptionToNonMembers; }
        }

        public string PrivacyLevel { get; set; }
    }
}
