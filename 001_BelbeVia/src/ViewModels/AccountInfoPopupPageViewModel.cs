/*
 * A popup view model that edits the user's first name, last name, email and profile photo.
 * Initialize starts LoadData without waiting for it, and LoadData fills the three Validatable
 * fields and the photo from the account service. The save, cancel, exit and photo commands share
 * IsBusy, and each returns early while it is set. Picking a photo shows it on screen and also
 * keeps its base64 text in _imageFile, which Save sends along with the field values. Save can only
 * run when all three fields are valid, and that state is checked again only when CheckDataCommand
 * runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.Models.Ui;
using BelbeVia.Validation;
using NativeMedia;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class AccountInfoPopupPageViewModel : BaseViewModel, IInitialize
    {
        private readonly IToastService _toastService;
        private readonly IAccountService _accountService;
        private ImageSource _profilePhoto;
        private Validatable<string> _email;
        private Validatable<string> _firstName;
        private Validatable<string> _lastName;
        /// <summary>
        /// Base64 text of the last picked image. It stays null until a photo is picked, so a save
        /// made without picking one sends a null ProfileImage.
        /// </summary>
        private string _imageFile;

        public AccountInfoPopupPageViewModel(INavigationService navigationService, IToastService toastService, 
            IAccountService accountService) : base(navigationService)
        {
            _toastService = toastService;
            _accountService = accountService;
            
            FirstName = new Validatable<string>();
            LastName = new Validatable<string>();
            Email = new Validatable<string>();
            // First and last name only need a value, while email is checked only by
            // EmailValidation.
            FirstName.Validations.Add(new RequiredValidation("This field is required!"));
            LastName.Validations.Add(new RequiredValidation("This field is required!"));
            Email.Validations.Add(new EmailValidation("Enter a valid email address"));

            UploadPhotoCommand = new Command(async () => await ExecuteUploadPhotoCommand());
            // Command does not check CanExecute again by itself, so the view must run this command
            // when a field changes or the Save button keeps its old enabled state. SaveCommand is
            // assigned after this line, but the lambda reads it only when it runs.
            CheckDataCommand = new Command(() => (SaveCommand as Command).ChangeCanExecute());
            SaveCommand = new Command(async () => await ExecuteSaveCommand(), () => FieldsValid); 
            CancelCommand = new Command(async () => await ExecuteCancelCommand());
            ExitCommand = new Command(async () => await ExecuteExitCommand());
        }

        public ICommand UploadPhotoCommand { get; }
        public ICommand CheckDataCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ExitCommand { get; }

        public ImageSource ProfilePhoto
        {
            get => _profilePhoto;
            set => SetProperty(ref _profilePhoto , value);
        }

        public Validatable<string> Email
        {
            get => _email;
            set => SetProperty(ref _email , value);
        }

        public Validatable<string> FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName , value);
        }

        public Validatable<string> LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName , value);
        }

        /// <summary>
        /// Reads each field's current IsValid flag and does not run the validations itself.
        /// </summary>
        private bool FieldsValid => FirstName.IsValid && LastName.IsValid && Email.IsValid;

        public void Initialize(INavigationParameters parameters)
        {
            // Not awaited, so Initialize returns before any data arrives. LoadData catches its own
            // exceptions.
            LoadData().FireAndForget();
        }

        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;
                var response = await _accountService.GetUserProfile();

                // On a null or failed response the fields keep their current values and only
                // ErrorLoadingData is set. The finally block still hides the loader.
                if (response == null || !response.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                FirstName.Value = response.Data.FirstName;
                LastName.Value = response.Data.LastName;
                Email.Value = response.Data.Email;
                ProfilePhoto = response.Data.Image;
                ErrorLoadingData = false;
            }
            catch (Exception e)
            {
                e.Log();
                ErrorLoadingData = true;
            }
            finally
            {
                ShowLoader = false;
            }
        }

        private async Task ExecuteSaveCommand()
        {
            // Drops repeat taps while another command is still running.
            if (IsBusy)
                return;
            IsBusy = true;
            App.Logger.Log("Triggered SaveCommand");

            try
            {
                ShowLoading = true;

                // Sends whatever the fields hold. The only check on them is SaveCommand's
                // CanExecute.
                var dto = new AccountInfoDto
                {
                    Email = Email.Value,
                    FirstName =  FirstName.Value,
                    LastName = LastName.Value,
                    ProfileImage = _imageFile
                };
                
                var response = await _accountService.UpdateAccountInfo(dto);

                if (response.IsRequestSuccessful)
                {
                    // ForceReload is set to true before going back after a successful save, and
                    // Cancel sets it to false.
                    ForceReload = true;
                    await NavigationService.GoBackAsync();
                }
                else
                {
                    // On failure the popup stays open and shows the server's message as an error
                    // toast.
                    _toastService.ShowToast(ToastType.Error, "", response.ResponseMessage);
                }
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                IsBusy = false;
                ShowLoading = false;
            }
        }

        private async Task ExecuteExitCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            App.Logger.Log("Triggered ExitCommand");

            try
            {
                // Closes every open popup rather than going back one page, and leaves ForceReload
                // unchanged.
                await NavigationService.ClearPopupStackAsync();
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
        
        private async Task ExecuteCancelCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            App.Logger.Log("Triggered CancelCommand");

            try
            {
                // Clears ForceReload so that cancelling is never treated as a change.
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
        
        private async Task ExecuteUploadPhotoCommand()
        {
            if (IsBusy)
                return;
            
            IsBusy = true;
            App.Logger.Log("Triggered UploadPhotoCommand");

            try
            {
                // The request allows at most one image file.
                var result = await MediaGallery.PickAsync(new MediaPickRequest(1, MediaFileType.Image)
                {
                    PresentationSourceBounds = System.Drawing.Rectangle.Empty,
                    UseCreateChooser = true,
                    Title = "Please select an image"
                });
                // A cancelled pick or an empty result leaves both the photo and _imageFile as they
                // were.
                if (result?.Files != null && result.Files.Any())
                {
                    Stream str;
                    // Only the first picked file is read.
                    str = await result?.Files.FirstOrDefault()?.OpenReadAsync();
                    byte[] imageBytes;
                    
                    using (var memoryStream = new MemoryStream())
                    {
                        str.CopyTo(memoryStream);

                        imageBytes = memoryStream.ToArray();
                        _imageFile = Convert.ToBase64String(imageBytes);
                    }
                    
                    // Each call to the factory makes a new MemoryStream over the same bytes, so
                    // the image can be read more than once without using up a shared stream.
                    ProfilePhoto = ImageSource.FromStream(() => new MemoryStream(imageBytes));
                }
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
