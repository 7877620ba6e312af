/*
 * Bindable organization summary with photo, tags and an Address. The getters derive a tag flag, an
 * address flag and long and short address strings. All three address members share one guard, so
 * they agree on when an address exists.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    public class Organization : BindableBase
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string FeaturePhoto { get; set; }
        public List<Interest> Tags { get; set; }
        /// <summary>
        /// Tags?.Any() is null when Tags is null, and ?? turns that into false.
        /// </summary>
        public bool HasTags => Tags?.Any() ?? false;
        public Address Address { get; set; }
        public string AddressFormatted
        {
            get
            {
                // City and State must both be present before any address text is built. The long
                // form then uses AddressLine1, Location, Zip and Country, and a null piece among
                // those contributes nothing.
                if (Address == null || Address.City == null || Address.State == null)
                    return string.Empty;
                return Address.AddressLine1 + ", " + Address.Location + " " + Address.Zip + " " + Address.Country;
            }
        }
        public bool HasAddress { get => Address != null && Address.City != null && Address.State != null; }
        public string AddressShortFormatted
        {
            get
            {
                if (Address == null || Address.City == null || Address.State == null)
                    return string.Empty;
                // Gives "City, State", so Springfield and IL yield "Springfield, IL".
                return Address?.City + ", " + Address?.State;
            }
        }
    }
}
