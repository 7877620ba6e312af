/*
 * Page code-behind whose constructor only builds the XAML-declared layout, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsSettingsPopup : BaseContentPage
    {
        public NotificationsSettingsPopup()
        {
            // Named XAML elements are unset until this runs.
            InitializeComponent();
        }
    }
}
