/*
 * Registers the bindable properties of the OrganizationContact view, so a page can bind one
 * organization model, four validated text values and seven commands to it from XAML or code. Each
 * is created with a null default and TwoWay as its default binding mode, so a value the view sets
 * is written back to the bound source.
 */
using BelbeVia.Controls;
using BelbeVia.Models.Ui;
using BelbeVia.Validation;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    public partial class OrganizationContact : ContentView
    {
        /// <summary>
        /// The nameof argument must match the instance property's name, and the field must be named
        /// as that name plus the Property suffix, or XAML bindings cannot resolve it.
        /// </summary>
        public static BindableProperty ModelProperty =
           BindableProperty.Create(nameof(Model), typeof(OrganizationDetails), typeof(OrganizationContact), null, BindingMode.TwoWay);
        /// <summary>
        /// Command properties receive ICommand values from the binding source and stay null until a
        /// binding or setter supplies one.
        /// </summary>
        public static BindableProperty OpenWebsiteCommandProperty =
           BindableProperty.Create(nameof(OpenWebsiteCommand), typeof(ICommand), typeof(OrganizationContact), null, BindingMode.TwoWay);
        public static BindableProperty CallPhoneNumberCommandProperty =
           BindableProperty.Create(nameof(CallPhoneNumberCommand), typeof(ICommand), typeof(OrganizationContact), null, BindingMode.TwoWay);
        public static BindableProperty SendEmailCommandProperty =
           BindableProperty.Create(nameof(SendEmailCommand), typeof(ICommand), typeof(OrganizationContact), null, BindingMode.TwoWay);
        public static BindableProperty CheckDataCommandProperty =
           BindableProperty.Create(nameof(CheckDataCommand), typeof(ICommand), typeof(OrganizationContact), null, BindingMode.TwoWay);
        public static BindableProperty SendMessageCommandProperty =
           BindableProperty.Create(nameof(SendMessageCommand), typeof(ICommand), typeof(OrganizationContact), null, BindingMode.TwoWay);
        /// <summary>
        /// These four exchange Validatable&lt;string&gt; objects, not plain strings, so the source
        /// property each binds to must be of that type.
        /// </summary>
        public static BindableProperty FirstNameProperty =
           BindableProperty.Create(nameof(FirstName), typeof(Validatable<string>), typeof(OrganizationContact), null, BindingMode.TwoWay);
        public static BindableProperty LastNameProperty =
           BindableProperty.Create(nameof(LastName), typeof(Validatable<string>), typeof(OrganizationContact), null, BindingMode.TwoWay);
        public static BindableProperty EmailProperty =
           BindableProperty.Create(nameof(Email), typeof(Validatable<string>), typeof(OrganizationContact), null, BindingMode.TwoWay);
        public static BindableProperty CommentProperty =
           BindableProperty.Create(nameof(Comment), typeof(Validatable<string>), typeof(OrganizationContact), null, BindingMode.TwoWay);
        public static BindableProperty LikeCommandProperty =
           BindableProperty.Create(nameof(LikeCommand), typeof(ICommand), typeof(OrganizationContact), null, BindingMode.TwoWay);

        /// <summary>
        /// To add a property, follow this pattern with a matching instance property name.
        /// </summary>
        public static BindableProperty OpenSocialCommandProperty =
           BindableProperty.Create(nameof(OpenSocialCommand), typeof(ICommand), typeof(OrganizationContact), null, BindingMode.TwoWay);
    }
}
