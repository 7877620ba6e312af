/*
 * Bindable interest node with an optional parent id and a list of child interests, forming a tree.
 * Changes to selection and to the child list notify bound views.
 */
using System.Collections.Generic;
using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    public class Interest : BindableBase
    {
        bool _isSelected;
        List<Interest> _subInterests;

        public int Id { get; set; }
        public string Name { get; set; }
        public int? ParentId { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public List<Interest> SubInterests
        {
            get
            {
                return _subInterests;
            }
            set { SetProperty(ref _subInterests, value); }
        }

        /// <summary>
        /// Returns false when SubInterests has not been assigned.
        /// </summary>
        public bool HasSubInterests
        {
            // An assigned but empty list also gives false. Replacing SubInterests raises no change
            // notification for this flag.
            get { return SubInterests != null && SubInterests.Count > 0; }
        }
    }
}
