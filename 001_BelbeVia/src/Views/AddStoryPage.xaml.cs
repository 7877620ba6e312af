/*
 * Code-behind for a story page: it sets up the button grid and hides the challenge controls at
 * construction, sizes a range control to the video's length once the media opens, and on iOS
 * resizes and scrolls text inputs on focus changes. Each iOS handler waits briefly with
 * Task.Delay, then returns to the main thread through BeginInvokeOnMainThread to touch views.
 */
using System;
using System.Threading.Tasks;
using BelbeVia.Controls;
using BelbeVia.Helpers;
using BelbeVia.Models;
using BelbeVia.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddStoryPage : BaseContentPage {
        public AddStoryPage() {
            InitializeComponent();

            // Two equal star columns split the grid in half, so tagButton, placed in column 1
            // below, takes the right half.
            buttonsGrid.ColumnDefinitions = new ColumnDefinitionCollection {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            };

            tagButton.SetValue(Grid.ColumnProperty, 1);

            challenge.IsVisible = false;
            challengeButton.IsVisible = false;
        }

        void MediaElement_MediaOpened(object sender, EventArgs e) {
            try {
                // Duration is nullable, so a null value throws at .Value and lands in the catch
                // below. A non-positive length leaves everything unchanged. For a 12.5-second
                // clip, the maximum and the upper thumb both become 12.5, so the whole clip starts
                // selected.
                if (video.Duration.Value.TotalSeconds > 0) {
                    if (BindingContext is AddStoryPageViewModel vm) {
                        range.MaximumValue = video.Duration.Value.TotalSeconds;
                        range.UpperValue = video.Duration.Value.TotalSeconds;
                        vm.VideoLength = video.Duration.Value.TotalSeconds;
                    }
                }
            }
            catch (Exception ex) {
                ex.Log();
            }
        }

        private void video_MediaFailed(object sender, EventArgs e) {
        }

        private void Editor_Focused(object sender, FocusEventArgs e) {
            if (Device.RuntimePlatform == Device.iOS) {
                // A fixed 130 height applies while typing; editor_Unfocused resets it to -1.
                editor.HeightRequest = 130;
                // These two 100 ms continuations are scheduled independently, with no guaranteed
                // order between them.
                Task.Delay(100).ContinueWith(x => {
                    Device.BeginInvokeOnMainThread(() => {
                        editor.ScrollEnabled = true;
                    });
                });
                Task.Delay(100).ContinueWith(x => {
                    Device.BeginInvokeOnMainThread(() => {
                        mainScroll.ScrollToAsync(editor, ScrollToPosition.Start, false);
                    });
                });
            }
        }

        private void editor_Unfocused(object sender, FocusEventArgs e) {
            if (Device.RuntimePlatform == Device.iOS) {
                editor.HeightRequest = -1;
                editor.VerticalOptions = LayoutOptions.FillAndExpand;
                Task.Delay(100).ContinueWith(x => {
                    Device.BeginInvokeOnMainThread(() => {
                        editor.ScrollEnabled = false;
                    });
                });
            }
        }


        private void Entry_Focused(object sender, FocusEventArgs e) {
            if (Device.RuntimePlatform == Device.iOS) {
                Task.Delay(150).ContinueWith(c => {
                    Device.BeginInvokeOnMainThread(async () => {
                        // This keeps the horizontal offset and scrolls 140 units further down.
                        await mainScroll.ScrollToAsync(mainScroll.ScrollX,  mainScroll.ScrollY + 140, false);
                    });
                });
            }
        }
    }

}
