/*
 * Backs a popup for editing the user's alias and profile photo. On navigation it loads the current
 * profile from the account service in the background, filling the validated display name and the
 * photo, and sets ErrorLoadingData when the load fails. Picking an image reads the first chosen
 * file into memory, keeps it as a Base64 string and shows it as the new photo. Cancel and save
 * both navigate back and differ only in the ForceReload value they set; all three commands share
 * the IsBusy guard, so a tap while one is running is ignored.
 */
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
using BelbeVia.Validation;
using NativeMedia;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class EditProfilePopupViewModel: BaseViewModel
    {
        private readonly IAccountService _accountService;

        private Validatable<string> _displayName;
        private ImageSource _profilePhoto;
        /// <summary>
        /// Base64 text of the most recently picked image, set only by the upload command.
        /// </summary>
        private string _imageFile;

        public EditProfilePopupViewModel(INavigationService navigationService,
            IAccountService accountService)
            : base(navigationService)
        {
            _accountService = accountService;
            DisplayName = new Validatable<string>();
            DisplayName.Validations.Add(new RequiredValidation());

            UploadPhotoCommand = new Command(async () => await ExecuteUploadPhotoCommand());

            CancelCommand = new Command(async () => await ExecuteCancelCommand());

            SaveCommand = new Command(async () => await ExecuteSaveCommand());
        }

        public ICommand UploadPhotoCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand SaveCommand { get; }

        public Validatable<string> DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public ImageSource ProfilePhoto
        {
            get => _profilePhoto;
            set => SetProperty(ref _profilePhoto, value);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Started without awaiting so navigation is not held up; LoadData catches its own
            // exceptions.
            LoadData().FireAndForget();
        }

        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                var requestResult = await _accountService.GetUserProfile();

                // A null result and an unsuccessful request are both treated as a load failure,
                // and the name and photo keep whatever they held before.
                if (requestResult == null || !requestResult.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                // Assigns Value instead of replacing the Validatable, so the required rule added
                // in the constructor stays attached.
                DisplayName.Value = requestResult.Data.Alias;
                ProfilePhoto = requestResult.Data.Image;

                ErrorLoadingData = false;
            }
            catch (Exception e)
            {
                e.Log();

                ErrorLoadingData = true;
            }
            finally
            {
                // Runs on success, on the early return and after an exception, so the loader is
                // always hidden.
                ShowLoader = false;
            }
        }

        private async Task ExecuteUploadPhotoCommand()
        {
            // Checked and set before the first await, so a second tap during picking returns at
            // once.
            if (IsBusy) return;

            IsBusy = true;

            App.Logger.Log("Triggered UploadPhotoCommand");

            try
            {
                var mediaOptions = new MediaPickRequest(1, MediaFileType.Image)
                {
                    PresentationSourceBounds = System.Drawing.Rectangle.Empty,
                    UseCreateChooser = true,
                    Title = "Please select an image"
                };

                var result = await MediaGallery.PickAsync(mediaOptions);

                // A cancelled pick gives no files, leaving the photo and _imageFile unchanged.
                if (result?.Files != null && result.Files.Count() > 0)
                {
                    var str = await result?.Files.FirstOrDefault().OpenReadAsync();

                    // The bytes are copied out once so the factory below can hand out a new stream
                    // starting at position zero each time the image is read.
                    using var memoryStream = new MemoryStream();
                    str.CopyTo(memoryStream);
                    var bytes = memoryStream.ToArray();
                    _imageFile = Convert.ToBase64String(bytes);

                    ProfilePhoto = ImageSource.FromStream(() => new MemoryStream(bytes));
                }
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                // Cleared even when the picker or the read throws, so the commands do not stay
                // blocked.
                IsBusy = false;
            }
        }

        private async Task ExecuteCancelCommand()
        {
            if (IsBusy) return;

            IsBusy = true;

            App.Logger.Log("Triggered CancelCommand");

            try
            {
                // Cancel leaves ForceReload false, while save sets it true before going back.
                ForceReload = false;
                await NavigationService.GoBackAsync();
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteSaveCommand()
        {
            if (IsBusy) return;

            IsBusy = true;

            App.Logger.Log("Triggered SaveCommand");

            try
            {
                ForceReload = true;
                await NavigationService.GoBackAsync();
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
