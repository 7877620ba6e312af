/*
 * Registers a bindable double, ContentItemHeight, on the tab page; it defaults to 400 and, bound
 * one way, takes updates from its source only.
 */
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class ContentTabPage : BaseContentPage
    {
        /// <summary>
        /// Values are read and set through GetValue and SetValue with this field as the key.
        /// </summary>
        public static BindableProperty ContentItemHeightProperty = BindableProperty.Create(
       propertyName: "ContentItemHeight",
       returnType: typeof(double),
       declaringType: typeof(ContentTabPage),
       defaultValue: 400d,
       defaultBindingMode: BindingMode.OneWay);
    }
}
