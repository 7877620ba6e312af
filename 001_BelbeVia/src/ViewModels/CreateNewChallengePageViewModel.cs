/*
 * A view model for a page where the user writes a new challenge with a title, text, at most one
 * image and a set of tags, then saves it. Initialize either shows the login prompt for guest users
 * or loads the profile name and photo in the background. Tags come back from the tag popup as a
 * navigation parameter when the user returns to this page. A picked image is kept twice: as a
 * Base64 string sent on save and as a preview source, and removing the image clears both. The
 * async commands share the IsBusy guard, so cancel, save, add image and add tags never overlap,
 * and save is enabled only while Title and Text are both non-empty.
 */
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.Models.Ui;
using Newtonsoft.Json;
using NativeMedia;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class CreateNewChallengePageViewModel : BaseViewModel
    {
        #region Services

        /// <summary>
        /// Injected through the constructor and used by LoadData and the save command.
        /// </summary>
        private IChallengesService _challengesService;
        private IToastService _toastService;
        private IAccountService _accountService;

        #endregion Services

        #region Commands

        public ICommand CancelCommand { get; }
        public ICommand SaveChallengeCommand { get; }
        public ICommand AddImages { get; }
        public ICommand AddTags { get; }
        public ICommand RemoveImageCommand { get; }

        #endregion Commands

        #region Properties

        private string _title;

        public string Title
        {
            get => _title;
            // Each change re-runs the save command's can-execute check, so setting Title to "Run"
            // while Text is still empty leaves saving disabled.
            set => SetProperty(ref _title, value, () =>
            {
                RaiseSubmitCommandCanExecuteChanged();
            });
        }

        private string _text;

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value, () =>
            {
                RaiseSubmitCommandCanExecuteChanged();
            });
        }

        /// <summary>
        /// Base64 text of the picked image bytes, sent as the DTO's Photo; null when no image has
        /// been picked or after removal.
        /// </summary>
        private string _photoString;

        private bool _hasImage;

        private ImageSource _photo;

        public ImageSource Photo
        {
            get => _photo;
            set => SetProperty(ref _photo, value);
        }

        /// <summary>
        /// Null until the tag popup returns a list, in which case the save sends TagIds as null.
        /// </summary>
        private List<Interest> _tags;

        public List<Interest> Tags
        {
            get => _tags;
            set => SetProperty(ref _tags, value, () =>
            {
                RaiseSubmitCommandCanExecuteChanged();
            });
        }

        private string _displayName;

        private ImageSource _profilePhoto;

        public bool HasImage
        {
            get => _hasImage;
            set => SetProperty(ref _hasImage, value);
        }

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public ImageSource ProfilePhoto
        {
            get => _profilePhoto;
            set => SetProperty(ref _profilePhoto, value);
        }

        private bool _imagesSet;

        /// <summary>
        /// True when the tag list returned from the popup has at least one entry.
        /// </summary>
        public bool InterestsSet
        {
            get => _interestsSet;
            set => SetProperty(ref _interestsSet, value);
        }

        /// <summary>
        /// Only null or empty strings fail this check, so a title of a single space still enables
        /// saving; Tags play no part even though their setter triggers a re-check.
        /// </summary>
        public bool SaveChallengeValid => !string.IsNullOrEmpty(Title) && !string.IsNullOrEmpty(Text);

        private bool _interestsSet;

        #endregion Properties

        public CreateNewChallengePageViewModel(INavigationService navigationService, IChallengesService challengesService,
            IAccountService accountService, IToastService toastService) : base(navigationService)
        {
            _challengesService = challengesService;
            _toastService = toastService;
            _accountService = accountService;

            CancelCommand = new Command(async () => await ExecuteCancelCommand());
            // The second delegate is the can-execute test, re-read whenever
            // RaiseSubmitCommandCanExecuteChanged calls ChangeCanExecute.
            SaveChallengeCommand = new Command(async () => await ExeuteSaveChallengeCommand(),
                () => SaveChallengeValid);
            AddImages = new Command(async () => await ExecuteAddImages());
            AddTags = new Command(async () => await ExecuteAddTags());
            RemoveImageCommand = new Command(() => ExecuteRemoveImageCommand());
        }

        /// <summary>
        /// Guest users get the login message and return early, so no profile request is made for
        /// them.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (App.GuestUser)
            {
                ShowLoginMessage = true;
                return;
            }

            // Not awaited; LoadData sets its own loader and error flags and logs its own
            // exceptions.
            LoadData().FireAndForget();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.AddChallengePageOpened);
            // Tags are replaced only on back navigation that carries an Interests value of type
            // List<Interest>; any other arrival leaves the current tags untouched.
            if (parameters.GetNavigationMode() == NavigationMode.Back &&
                parameters.TryGetValue(Parameters.Interests, out List<Interest> tags))
            {
                Tags = tags;
                InterestsSet = Tags.Any();
            }
        }

        #region Private Methods

        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;
                var profileResult = await _accountService.GetUserProfile();
                // A null or failed response marks the load as failed and leaves DisplayName and
                // ProfilePhoto unset.
                if (profileResult == null || !profileResult.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                // The two names are joined with one space, so "Ana" and "Lee" become "Ana Lee".
                DisplayName = $"{profileResult.Data.FirstName} {profileResult.Data.LastName}";
                ProfilePhoto = profileResult.Data.Image;

                ErrorLoadingData = false;
            }
            catch (Exception ex)
            {
                ErrorLoadingData = true;
                ex.Log();
            }
            finally
            {
                ShowLoader = false;
            }
        }

        private async Task ExecuteCancelCommand()
        {
            // The shared IsBusy flag drops a tap made while another command of this page is still
            // running.
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered CancelCommand");

            try
            {
                await NavigationService.GoBackAsync(useModalNavigation: true, animated: true);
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

        private async Task ExeuteSaveChallengeCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered SaveChallengeCommand");

            try
            {
                ShowLoading = true;
                // The DTO takes the current field values; with no image Photo is null, and with no
                // tags TagIds is null.
                var challengeDto = new CreateChallengeDto
                {
                    Title = Title,
                    Description = Text,
                    Photo = _photoString,
                    TagIds = Tags?.Select(x => x.Id).ToList()
                };

                var saveChallengeResponse = await _challengesService.SaveChallenge(challengeDto);
                // On success the event is logged and the modal page closes; on failure a toast
                // shows the server message and the page stays open with the input intact.
                if (saveChallengeResponse.IsRequestSuccessful)
                {
                    App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.NewPersonalChallenge);
                    await NavigationService.GoBackAsync(useModalNavigation: true, animated: true);
                }
                else
                {
                    _toastService.ShowToast(ToastType.Error, "Error", saveChallengeResponse.ResponseMessage);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged, so the user sees no toast for them; the finally
                // block still clears both flags.
                e.Log();
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        private async Task ExecuteAddImages()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered AddImages");

            try
            {
                // The request limits the pick to one image file.
                var image = await MediaGallery.PickAsync(new MediaPickRequest(1, MediaFileType.Image)
                {
                    PresentationSourceBounds = System.Drawing.Rectangle.Empty,
                    UseCreateChooser = true,
                    Title = "Please select an image"
                });

                // A cancelled pick returns here; the finally block still resets IsBusy.
                if (image?.Files == null || !image.Files.Any())
                {
                    return;
                }

                // The stream is read fully into memory first, then the preview below is built
                // from those bytes.
                var file = await image.Files.FirstOrDefault().OpenReadAsync();

                byte[] imageData;
                using (var memory = new MemoryStream())
                {
                    file.CopyTo(memory);
                    imageData = memory.ToArray();
                }

                // Converted once here so the save command can send the string without reading the
                // image again.
                _photoString = Convert.ToBase64String(imageData);
                // The lambda opens a new stream over the kept bytes for each call.
                Photo = ImageSource.FromStream(() => new MemoryStream(imageData));
                HasImage = true;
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

        private async Task ExecuteAddTags()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered AddTags");
            try
            {
                // The popup gets the ids of the tags already chosen and a Challenge flag; its
                // result arrives later through OnNavigatedTo.
                var navParams = new NavigationParameters
                {
                    {Parameters.Interests, Tags?.Select(x => x.Id).ToList()},
                    {Parameters.Challenge, true}
                };

                await NavigationService.NavigateAsync(Pages.AddTagsToStoryPopup, navParams);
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

        /// <summary>
        /// Runs without the IsBusy guard and resets all three image fields together so the preview
        /// and the saved payload stay in step.
        /// </summary>
        private void ExecuteRemoveImageCommand()
        {
            HasImage = false;
            Photo = null;
            _photoString = null;
        }

        /// <summary>
        /// Called from the Title, Text and Tags setters so the bound save button re-reads
        /// SaveChallengeValid.
        /// </summary>
        private void RaiseSubmitCommandCanExecuteChanged()
        {
            (SaveChallengeCommand as Command).ChangeCanExecute();
        }

        #endregion Private Methods
    }
}
