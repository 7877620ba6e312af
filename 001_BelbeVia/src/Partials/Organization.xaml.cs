/*
 * Defines a reusable view that shows an organization, exposing its name, formatted address,
 * feature photo and interest tags as bindable properties that a page can bind from XAML. Each CLR
 * property only reads or writes its BindableProperty, so bindings and code share one stored value.
 */
using System.Collections.Generic;

using Xamarin.Forms; 
using Xamarin.Forms.Xaml;

using BelbeVia.Models.Ui;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Organization : ContentView
    {
        public Organization()
        {
            // Loads the compiled XAML layout, which must happen before any element declared in
            // that markup is used.
            InitializeComponent(); 

        }

        #region "PROPERTIES"
        /// <summary>
        /// Each property here defaults to two-way binding, so changes made on the view flow back to
        /// the bound source.
        /// </summary>
        public static BindableProperty NameProperty =
            BindableProperty.Create(nameof(Name), typeof(string), typeof(Organization), null, BindingMode.TwoWay);
        public static BindableProperty AddressFormattedProperty =
            BindableProperty.Create(nameof(AddressFormatted), typeof(string), typeof(Organization), null, BindingMode.TwoWay);
        public static BindableProperty FeaturePhotoProperty =
           BindableProperty.Create(nameof(FeaturePhoto), typeof(string), typeof(Organization), null, BindingMode.TwoWay);
        public static BindableProperty TagsProperty =
            BindableProperty.Create(nameof(Tags), typeof(List<Interest>), typeof(Organization), null, BindingMode.TwoWay);
        /// <summary>
        /// HasTags defaults to false and is stored separately; nothing here updates it when Tags
        /// changes.
        /// </summary>
        public static BindableProperty HasTagsProperty =
           BindableProperty.Create(nameof(HasTags), typeof(bool), typeof(Organization), false, BindingMode.TwoWay);

        public bool HasTags
        {
            get { return (bool)GetValue(HasTagsProperty); }
            set { SetValue(HasTagsProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string AddressFormatted
        {
            get { return (string)GetValue(AddressFormattedProperty); }
            set { SetValue(AddressFormattedProperty, value); }
        }

        public List<Interest> Tags
        {
            // Returns null until a list is assigned, because the default value is null.
            get { return (List<Interest>)GetValue(TagsProperty); }
            set { SetValue(TagsProperty, value); }
        }

        public string FeaturePhoto
        {
            get { return (string)GetValue(FeaturePhotoProperty); }
            set { SetValue(FeaturePhotoProperty, value); }
        }
        #endregion 
    }
}
