/*
 * Bindable group summary with counts, image, membership status and tagged interests. None of its
 * properties raise change notifications despite the BindableBase base.
 */
using System.Collections.Generic;

using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    public class Group : BindableBase
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int MembersCount { get; set; }

        public int PostsCount { get; set; }

        public int DiscussionsCount { get; set; }

        public string ImageSource { get; set; }

        public bool NotificationsEnabled { get; set; }

        public Enums.UserGroupStatus Status { get; set; }

        public List<Interest> Interests { get; set; }

        public bool HasInterests
        {
            // False for both a null and an empty Interests list.
            get { return Interests != null && Interests.Count > 0; }
        }

        public bool DiscussionsEnabled { get; set; }
    }
}
