/*
 * Builds the data template for organization items: each item gets an Organization control bound to
 * that item's fields, with a tap that sends the item's Id to the page view model's
 * open-organization command.
 */
#pragma warning disable RECS0108 // Warns about static fields in generic types
#pragma warning disable CC0091 // Use static method

using System.Linq.Expressions;
using BelbeVia.Controls;
using BelbeVia.Converters;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Models.Ui;
using FFImageLoading.Forms;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelbeVia.Views
{
    public partial class GroupDetailsPage : BaseContentPage
    {
        private DataTemplate CreateOrganizationTemplate()
        {
            // The factory lambda runs each time the template is instantiated, so every item gets
            // its own control and tap recognizer.
            return new DataTemplate(() =>
            {
                var organization = new Partials.Organization
                {
                    Margin = new Thickness(0, 6)
                };
                // Plain string paths resolve against the item bound as this control's
                // BindingContext.
                organization.SetBinding(Partials.Organization.NameProperty, "Name");
                organization.SetBinding(Partials.Organization.AddressFormattedProperty, "AddressShortFormatted");
                organization.SetBinding(Partials.Organization.FeaturePhotoProperty, "FeaturePhoto");
                organization.SetBinding(Partials.Organization.HasTagsProperty, "HasTags");
                organization.SetBinding(Partials.Organization.TagsProperty, "Tags");

                var tapGesture = new TapGestureRecognizer();
                // Using the page as source reaches the command on the page's view model, because
                // the item has no such command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenOrganizationCommand", source: this));
                // Without a source, this path reads Id from the tapped item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
                organization.GestureRecognizers.Add(tapGesture);

                return organization;
            });
        }
    }
}
