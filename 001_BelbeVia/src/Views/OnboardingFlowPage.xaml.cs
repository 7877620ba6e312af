/*
 * Stops onboarding video playback on tap: Android runs script through the video control, and other
 * platforms raise videoIOS's stop event.
 */
using System;
using BelbeVia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingFlowPage : ContentPage
    {
        public OnboardingFlowPage()
        {
            InitializeComponent();
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // On platforms other than Android, StopVideoPlaying is invoked only when a handler is
            // attached.
            if (Device.RuntimePlatform == "Android")
            {
                // Pauses every video element in the page, because querySelectorAll returns all
                // matches.
                string js = @"
                            var videos = document.querySelectorAll('video');  
                            [].forEach.call(videos, function(video) { video.pause(); });";
                video.Eval(js);
            }
            else
                videoIOS.StopVideoPlaying?.Invoke(this, null);
        }
    }
}
