// Stand-in for Plugin.Connectivity's CrossConnectivity: connected while any network interface is up (loopback counts).
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();

        class ConnectivityImplementation : IConnectivity
        {
            /// <summary>
            /// Loopback alone counts here, unlike the plugin.
            /// </summary>
            public bool IsConnected =>
                NetworkInterface.GetIsNetworkAvailable() ||
                NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                    n.OperationalStatus == OperationalStatus.Up ||
                    n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
        }
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}
