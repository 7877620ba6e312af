/*
 * Bindable grouping of interests under a name, with a selected subset. It also carries IsLastItem
 * and boolean flags named for profile, content, story and group search.
 */
using System.Collections.Generic;

using BelbeVia.Enums;

using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    public class InterestGroup : BindableBase
    {
        /// <summary>
        /// Starts as an empty list, unlike Interests, which stays null until assigned; replacing
        /// either list notifies bound views.
        /// </summary>
        List<Interest> _selectedInterests = new List<Interest>();
        List<Interest> _interests;

        public int Id { get; set; }
        public string Name { get; set; }

        public List<Interest> Interests
        {
            get { return _interests; }
            set { SetProperty(ref _interests, value); }
        }

        public List<Interest> SelectedInterests
        {
            get { return _selectedInterests; }
            set { SetProperty(ref _selectedInterests, value); }
        }

        public bool IsLastItem { get; set; }
        public bool ForUserProfile { get; set; }
        public bool ForContentSearch { get; set; }
        public bool ForStorySearch { get; set; }
        public bool ForGroupSearch { get; set; }
    }
}
