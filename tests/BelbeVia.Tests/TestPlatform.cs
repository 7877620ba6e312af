// Test-only stand-in for Xamarin.Forms' platform services: Device.BeginInvokeOnMainThread runs the action at once on the calling thread.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BelbeVia.Tests
{
    public class TestPlatform : DispatchProxy
    {
        // Also run when the test assembly loads, so Device.PlatformServices is set before any test reads it.
        [ModuleInitializer]
        public static void Init() => Device.PlatformServices = Create<IPlatformServices, TestPlatform>();

        protected override object Invoke(MethodInfo method, object[] args)
        {
            switch (method.Name)
            {
                case nameof(IPlatformServices.BeginInvokeOnMainThread):
                    ((Action)args[0])();
                    return null;
                case "get_" + nameof(IPlatformServices.IsInvokeRequired):
                    return false;
                default:
                    throw new NotSupportedException(method.Name);
            }
        }
    }
}
