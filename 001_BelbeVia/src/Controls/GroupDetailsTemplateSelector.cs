/*
 * Chooses the item template for group details: members get MemberTemplate, and everything else
 * gets DiscussionTemplate.
 */
using BelbeVia.Models.Ui;
using Xamarin.Forms;

namespace BelbeVia.Controls
{
    public class GroupDetailsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DiscussionTemplate { get; set; }
        public DataTemplate MemberTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Any item that is not a Member, null included, falls through to DiscussionTemplate.
            if (item is Member)
                return MemberTemplate;

            return DiscussionTemplate;
        }
    }
}
