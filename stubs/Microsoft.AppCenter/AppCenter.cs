// Stand-in for Microsoft.AppCenter.AppCenter: starting needs nothing, the services keep their data in memory.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
