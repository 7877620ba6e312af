/*
 * Sends an exception to Raygun with a message built as the calling member's name, the text " => ||
 * Error || => ", then customMessage, or e.Message when customMessage is empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Raygun4Xamarin.Forms;

namespace BelbeVia.Helpers
{
    public static class LoggerExtensions
    {
        public static void Log(this Exception e, string customMessage = "", Dictionary<string, object> customData = null, [CallerMemberName] string callerMemberName="")
        {
            var message = string.IsNullOrEmpty(customMessage)?e.Message:customMessage;
            var messageForRaygun = $"{callerMemberName}"+" => || Error || => " + $"{message}";
            if (customData == null)
            {
                customData = new Dictionary<string, object>();
            }

            // Add throws if a caller-supplied dictionary already has a "Message" key, and a
            // supplied dictionary is changed in place.
            customData.Add("Message", messageForRaygun);
            RaygunClient.Current.Send(e, null, customData);
        }
    }
}
