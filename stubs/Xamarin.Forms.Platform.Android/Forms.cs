// Stand-in for Xamarin.Forms.Forms (Android): installs the platform services Xamarin.Forms runs on.
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices(activity);
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Color.SetAccent(Color.FromHex("#FF4081"));
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            // Finds the [assembly: ExportRenderer] registrations of the loaded assemblies.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }
}
