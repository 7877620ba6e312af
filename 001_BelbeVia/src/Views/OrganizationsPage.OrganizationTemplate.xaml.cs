/*
 * Builds the row template for the organizations list: each row shows an Organization view bound to
 * one list item's fields, and tapping the row passes that item's Id to
 * NavigateToOrganizationDetailsCommand on the page's binding context.
 */
using BelbeVia.Controls;
using BelbeVia.Extensions;
using BelbeVia.Interfaces;
using BelbeVia.Partials;
using BelbeVia.ViewModels;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views {
    public partial class OrganizationsPage : BaseContentPage {
        private DataTemplate CreateOrganizationTemplate() {
            // The factory runs for each cell the list creates, so every row gets its own view and
            // tap recognizer.
            return new DataTemplate(() => {
                var organization = new Organization();
                organization.SetBinding(Organization.NameProperty, "Name");
                organization.SetBinding(Organization.AddressFormattedProperty, "AddressShortFormatted");
                organization.SetBinding(Organization.FeaturePhotoProperty, "FeaturePhoto");
                organization.SetBinding(Organization.HasTagsProperty, "HasTags");
                organization.SetBinding(Organization.TagsProperty, "Tags");

                var tapGesture = new TapGestureRecognizer();
                // Binding with the page as source looks the command up on the page's view model
                // instead of on the row's item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.NavigateToOrganizationDetailsCommand", source: this));
                // This binding has no source, so it resolves against the row's item and sends the
                // tapped organization's Id.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
                organization.GestureRecognizers.Add(tapGesture);

                return new ViewCell { View = organization };
            });
        }
    }
}
