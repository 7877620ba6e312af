/*
 * Plain address for the UI layer, with the same seven fields as AddressDto and no logic.
 */
namespace BelbeVia.Models.Ui
{
    public class Address
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Location { get; set; }
        public string Country { get; set; }
    }
}
