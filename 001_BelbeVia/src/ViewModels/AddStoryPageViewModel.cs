/*
 * Backs a page for writing either a story (text or video) or, when navigation supplies a group id,
 * a group discussion. Initialize and OnNavigatedTo copy navigation parameters into fields: the
 * group id, the story type, a challenge or challenge id, and the interests returned from the tags
 * popup. LoadData then fills in the author's name and photo and may fetch challenge details.
 * Commands collect images, tags, a challenge and a video, whose selected range lives in LowerValue
 * and UpperValue. Property setters re-raise the properties that depend on them and the submit
 * command's can-execute. Submitting saves text stories and discussions directly; video stories are
 * handed to a background worker that trims or compresses the video, uploads it through the TUS
 * client and then saves the story.
 */
using BelbeVia.Common;
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using Newtonsoft.Json;
using Prism.Navigation;
using Prism.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace BelbeVia.ViewModels
{
    public class AddStoryPageViewModel : BaseViewModel
    {
        private readonly IStoriesService _storiesService;
        private readonly IToastService _toastService;
        private readonly IAccountService _accountService;
        private readonly IImageResizerService _imageResizerService;
        private readonly IChallengesService _challengesService;
        private readonly IGroupsService _groupsService;
        private readonly IPopupDialogService _popupDialogService;
        private readonly IVideoTrimmingService _videoTrimmingService;
        private readonly IVideoCompression _videoCompression;
        private readonly IBackgroundWorker _backgroundWorker;
        private readonly Models.Infrastructure.ICmTusClient _cmTusClient;
        public ICommand CancelCommand { get; }
        public ICommand SubmitStoryCommand { get; }
        public ICommand CloseChallengeBanner { get; }
        public ICommand AddImages { get; }
        public ICommand ConnectToChallenge { get; }
        public ICommand AddTags { get; }
        public ICommand RemoveImageCommand { get; }
        public ICommand AddVideoCommand { get; }
        public ICommand RemoveVideoCommand { get; }
        public ICommand EditVideoCommand { get; }
        public ICommand TrimVideoCommand { get; }
        private bool _showChallengeBanner;
        private Challenge _challenge;
        private string _title;
        private string _text;
        private List<Models.Ui.Interest> _tags;
        private string _displayName;
        /// <summary>
        /// Stays -1 until a ChallengeId parameter is read into it; LoadData passes it to
        /// GetChallengeDetails only when _loadChallenge is true.
        /// </summary>
        private int _challengeId = -1;
        private ImageSource _profilePhoto;
        private ObservableCollection<Models.Ui.ImageModel> _images = new ObservableCollection<Models.Ui.ImageModel>();
        /// <summary>
        /// Written by Initialize and OnNavigatedTo and read by LoadData. It is true only when an id
        /// arrived without a full Challenge object, so the details still have to be fetched.
        /// </summary>
        private bool _loadChallenge;
        private bool _imagesSet;
        private bool _challengeSet;
        private bool _interestsSet;
        /// <summary>
        /// Defaults to story mode; a GroupId navigation parameter switches the page to discussion
        /// mode, which changes both validation and the submit branch.
        /// </summary>
        private bool _isAddNewStory = true;
        private int _groupId;
        /// <summary>
        /// Read from navigation parameters only on forward navigation; SubmitStoryValid uses it to
        /// decide whether a story needs Text or a Video.
        /// </summary>
        private StoryTypeEnum _storyType;
        private string _video;
        /// <summary>
        /// Picker result whose FullPath is the source for trimming and supplies the extension for
        /// generated file names; the upload methods skip the video upload when it is null.
        /// </summary>
        private FileResult _tempVideo;
        private double _lowerValue;
        /// <summary>
        /// Starting at double.MaxValue with LowerValue 0 makes VideoDurationLegit false (MaxValue
        /// minus 0 is far above 180) until the range is set.
        /// </summary>
        private double _upperValue = double.MaxValue;
        private double _maximumValue = double.MaxValue;
        private bool _editMode;
        /// <summary>
        /// Set after a successful trim and cleared when the video is removed. The iOS submit path
        /// uses it to decide whether to trim again or to upload Video as it stands.
        /// </summary>
        private bool _isTrimmed;
        private double _videoLength;
        /// <summary>
        /// Paths of files this class generated (trimmed or compressed videos); the upload methods
        /// delete each existing one after saving the story and then clear the list.
        /// </summary>
        List<string> listToRemove = new List<string>();

        /// <summary>
        /// Full length of the usable video in seconds. ExecuteEditVideoCommand resets UpperValue to
        /// it; within this class it is assigned only after a successful trim.
        /// </summary>
        public double VideoLength
        {
            get { return _videoLength; }
            set { SetProperty(ref _videoLength, value); }
        }

        /// <summary>
        /// Stores the injected services and creates every command. Only SubmitStoryCommand gets a
        /// can-execute predicate, which is why several setters call
        /// RaiseSubmitCommandCanExecuteChanged.
        /// </summary>
        public AddStoryPageViewModel(INavigationService navigationService, IVideoCompression videoCompression,
            IStoriesService storiesService, IAccountService accountService,
            IImageResizerService imageResizerService, IChallengesService challengesService, IGroupsService groupsService,
            IPopupDialogService popupDialogService, IVideoTrimmingService videoTrimmingService,
            IToastService toastService, Models.Infrastructure.ICmTusClient cmTusClient, IBackgroundWorker backgroundWorker)
            : base(navigationService)
        {
            _storiesService = storiesService;
            _toastService = toastService;
            _accountService = accountService;
            _imageResizerService = imageResizerService;
            _challengesService = challengesService;
            _groupsService = groupsService;
            _popupDialogService = popupDialogService;
            _videoTrimmingService = videoTrimmingService;
            _videoCompression = videoCompression;
            _backgroundWorker = backgroundWorker;
            _cmTusClient = cmTusClient;
            CancelCommand = new Command(async () => await ExecuteCancelCommand());
            // The predicate is SubmitStoryValid, but a Xamarin Command re-evaluates it only when
            // ChangeCanExecute is called.
            SubmitStoryCommand = new Command(async () => await ExeuteSubmitStoryCommand(),
                () => SubmitStoryValid);
            CloseChallengeBanner = new Command(() => ExecuteCloseChallengeBanner());
            AddImages = new Command(async () => await ExecuteAddImages());
            ConnectToChallenge = new Command(async () => await ExecuteConnectToChallenge());
            AddTags = new Command(async () => await ExecuteAddTags());
            // The view passes the tapped ImageModel as the command parameter; it is removed from
            // Images by reference.
            RemoveImageCommand = new Command<ImageModel>((image) => ExecuteRemoveImageCommand(image));
            AddVideoCommand = new Command(async () => await ExecuteAddVideoCommand());
            RemoveVideoCommand = new Command(() => ExecuteRemoveVideoCommand());
            TrimVideoCommand = new Command(async () => await ExecuteTrimVideoCommand());
            EditVideoCommand = new Command(() => ExecuteEditVideoCommand());
        }

        public bool ShowChallengeBanner
        {
            get => _showChallengeBanner;
            set => SetProperty(ref _showChallengeBanner, value);
        }
        public Challenge Challenge
        {
            get => _challenge;
            set => SetProperty(ref _challenge, value);
        }
        public string Title
        {
            get => _title;
            // Title feeds SubmitStoryValid, so every change re-evaluates whether the submit button
            // is enabled.
            set => SetProperty(ref _title, value, RaiseSubmitCommandCanExecuteChanged);
        }
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value, RaiseSubmitCommandCanExecuteChanged);
        }
        public ObservableCollection<Models.Ui.ImageModel> Images
        {
            get => _images;
            set => SetProperty(ref _images, value);
        }
        public List<Models.Ui.Interest> Tags
        {
            get => _tags;
            // Replacing the list re-evaluates submit state; adding to the existing list in place
            // raises nothing.
            set => SetProperty(ref _tags, value, RaiseSubmitCommandCanExecuteChanged);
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
        public bool ImagesSet
        {
            get => _imagesSet;
            set => SetProperty(ref _imagesSet, value);
        }
        public bool ChallengeSet
        {
            get => _challengeSet;
            set => SetProperty(ref _challengeSet, value);
        }
        public bool InterestsSet
        {
            get => _interestsSet;
            set => SetProperty(ref _interestsSet, value);
        }
        public bool IsAddNewStory
        {
            get => _isAddNewStory;
            set => SetProperty(ref _isAddNewStory, value);
        }
        public string Video { get => _video;
            // The dependent notifications run on a continuation after a 200 ms delay and are
            // marshalled back to the main thread, so VideoSet, VideoDuration and the submit state
            // lag a change of Video by roughly that delay.
            set => SetProperty(ref _video, value, () =>
            {
                Task.Delay(200).ContinueWith(x =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        RaisePropertyChanged(nameof(VideoSet));
                        RaisePropertyChanged(nameof(VideoDuration));
                        RaisePropertyChanged(nameof(VideoDurationLegit));
                        RaiseSubmitCommandCanExecuteChanged();
                    });
                });
            });
        }
        public double LowerValue { get => _lowerValue;
            // Moving the start handle changes the span, so the duration text, the 180-second
            // check, the formatted start and the submit state are all refreshed.
            set => SetProperty(ref _lowerValue, value, () =>
            {
                RaisePropertyChanged(nameof(VideoDuration));
                RaisePropertyChanged(nameof(VideoDurationLegit));
                RaisePropertyChanged(nameof(LowerValueFormated));
                RaiseSubmitCommandCanExecuteChanged();
            }); }
        public double UpperValue { get => _upperValue;
            // Mirrors LowerValue for the end handle and refreshes the formatted end instead of the
            // start.
            set => SetProperty(ref _upperValue, value, () =>
            {
                RaisePropertyChanged(nameof(VideoDuration));
                RaisePropertyChanged(nameof(VideoDurationLegit));
                RaisePropertyChanged(nameof(UpperValueFormated));
                RaiseSubmitCommandCanExecuteChanged();
            }); }
        public double MaximumValue { get => _maximumValue;
            set => SetProperty(ref _maximumValue, value); }
        public bool EditMode { get => _editMode;
            set => SetProperty(ref _editMode, value); }
        /// <summary>
        /// The selected span must be at most 180 seconds, with 0.1 s of slack on Android. For
        /// example, LowerValue 10 and UpperValue 190.05 give 180.05, which passes only on Android.
        /// </summary>
        public bool VideoDurationLegit => (UpperValue - LowerValue) <= (Device.RuntimePlatform == "Android" ? 180.1 : 180.0);
        public bool SubmitStoryValid
        {
            get
            {
                // Because && binds tighter than ||, this requires a Title plus either (text story
                // with non-empty Text) or (video story with a Video and a legal duration). For
                // example, a video story with a title and a 200-second span is rejected.
                if (IsAddNewStory)
                    return !string.IsNullOrEmpty(Title) && (!string.IsNullOrEmpty(Text) && _storyType == StoryTypeEnum.Text || _storyType == StoryTypeEnum.Video && !string.IsNullOrEmpty(Video) && VideoDurationLegit);
                // Discussion mode needs only the message text; title, video and type are ignored.
                return !string.IsNullOrEmpty(Text);
            }

        }

        /// <summary>
        /// _storyType has no setter, so OnNavigatedTo raises this property by hand after reading
        /// the parameter.
        /// </summary>
        public bool IsStoryTypeVideo => _storyType == StoryTypeEnum.Video;

        public bool VideoSet => !string.IsNullOrEmpty(Video);

        /// <summary>
        /// Formats the selected span as m:ss. The cast truncates the span before the integer
        /// division: UpperValue 135.7 and LowerValue 10.2 give 125.5, then 125, which shows as
        /// "2:05".
        /// </summary>
        public string VideoDuration => $"{(int)(UpperValue - LowerValue) / 60}:{(int)(UpperValue - LowerValue) % 60:00}";

        /// <summary>
        /// Truncates to whole seconds before splitting, so 75.9 shows as "1:15".
        /// </summary>
        public string LowerValueFormated => $"{(int)LowerValue / 60}:{(int)LowerValue % 60:00}";

        public string UpperValueFormated => $"{(int)UpperValue / 60}:{(int)UpperValue % 60:00}";

        public override void Initialize(INavigationParameters parameters)
        {
            // Guest users only get the login prompt; no parameters are read and LoadData is not
            // started.
            if (App.GuestUser)
            {
                ShowLoginMessage = true;
                return;
            }

            // The same GroupId and challenge checks run again in OnNavigatedTo. Here they have to
            // happen before LoadData, which may reach the challenge check before OnNavigatedTo runs.
            if (parameters.TryGetValue(Parameters.GroupId, out _groupId))
            {
                IsAddNewStory = false;
            }
            // Because of the short circuit, the challenge id is read only when no Challenge object
            // was passed, so a full object always suppresses the fetch.
            _loadChallenge = !parameters.TryGetValue(Parameters.Challenge, out Challenge _) && parameters.TryGetValue(Parameters.ChallengeId, out _challengeId);
            // Started without awaiting; LoadData reports failure through ErrorLoadingData rather
            // than throwing to the caller.
            LoadData().FireAndForget();
        }

        /// <summary>
        /// Runs on first arrival and again when a popup on top of this page closes (navigation mode
        /// Back). Each branch below is guarded so that returning from a popup updates only what
        /// that popup supplies.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            
            if (parameters.TryGetValue(Parameters.GroupId, out _groupId))
            {
                IsAddNewStory = false;
                // The analytics event depends on the mode: discussion when a group id is present,
                // story otherwise.
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.AddNewDiscussionOpened);
            }
            else
            {
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.AddStoryPageOpened);
            }


            // The story type is read only on forward navigation, so returning from the tags or
            // challenge popup does not overwrite the type chosen when the page opened.
            if (parameters.GetNavigationMode() != NavigationMode.Back)
            {
                parameters.TryGetValue(Parameters.StoryType, out _storyType);
                RaisePropertyChanged(nameof(IsStoryTypeVideo));
            }

            // Interests are taken only on back navigation, i.e. from a popup closing. The whole
            // list replaces Tags, and InterestsSet records whether it is non-empty.
            if (parameters.GetNavigationMode() == NavigationMode.Back &&
                parameters.TryGetValue(Parameters.Interests, out List<Models.Ui.Interest> interests))
            {
                Tags = interests;
                InterestsSet = Tags.Any();
            }

            // A full Challenge object is preferred. With only an id, LoadData fetches the details.
            if (parameters.TryGetValue(Parameters.Challenge, out Challenge challenge))
            {
                Challenge = challenge;
                // A Challenge parameter that is present but null hides the banner and leaves
                // ChallengeSet false.
                ShowChallengeBanner = challenge != null;
                ChallengeSet = ShowChallengeBanner;
            }
            else if (parameters.TryGetValue(Parameters.ChallengeId, out _challengeId))
            {
                _loadChallenge = true;
            }
        }

        /// <summary>
        /// Shows the loader and fetches the user profile. A null or failed result sets
        /// ErrorLoadingData and returns before any challenge fetch. The challenge is fetched only
        /// when _loadChallenge is set, and a failed challenge fetch leaves Challenge unchanged
        /// while ErrorLoadingData is still cleared. The finally block hides the loader on every
        /// path.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                var userProfileResult = await _accountService.GetUserProfile();

                if (userProfileResult == null || !userProfileResult.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                // The name is built as "First Last" with a single space, so a missing part leaves
                // a leading or trailing space.
                DisplayName = $"{userProfileResult.Data.FirstName} {userProfileResult.Data.LastName}";
                ProfilePhoto = userProfileResult.Data.Image;

                if (_loadChallenge)
                {
                    var challengesByIdResult = await _challengesService.GetChallengeDetails(_challengeId);

                    if (challengesByIdResult.IsRequestSuccessful)
                    {
                        Challenge = challengesByIdResult.Data;
                        ChallengeSet = true;
                    }
                }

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

        /// <summary>
        /// The IsBusy guard drops repeated taps while the modal page is closing; IsBusy is released
        /// in finally even if navigation throws.
        /// </summary>
        private async Task ExecuteCancelCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered CancelCommand");

            try
            {
                await NavigationService.GoBackAsync(null, useModalNavigation: true, animated: true);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Chooses one of three paths. A video story is handed to a background worker and the page
        /// goes back at once. A text story is saved and the page closes on success. A discussion is
        /// created for _groupId. Failures show a toast and keep the page open, and finally always
        /// clears ShowLoading and IsBusy.
        /// </summary>
        private async Task ExeuteSubmitStoryCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered SubmitStoryCommand");

            try
            {
                ShowLoading = true;
                if (IsAddNewStory)
                {
                    if (VideoSet)
                    {

                        if (Device.RuntimePlatform == "iOS")
                        {
                            // Clears the keys left by any earlier upload before this one writes
                            // its own, so no stale DTO or path is mixed in.
                            SecureStorage.Remove("video");
                            SecureStorage.Remove("story");
                            SecureStorage.Remove("fileUrl");
                            SecureStorage.Remove("videoId");

                            // The first image becomes the cover photo and every image, the first
                            // included, goes into the gallery; with no images both are null, and
                            // with no tags TagIds is null.
                            var createStoryDtoiOS = new CreateStoryDto
                            {
                                Title = Title,
                                Description = Text,
                                TagIds = Tags?.Select(x => x.Id).ToList(),
                                PublishStory = true,
                                ChallengeId = Challenge?.Id,
                                CoverPhoto = Images.Any() ? new StoryImageDto()
                                {
                                    File = Images.FirstOrDefault()?.ImageString,
                                    FileName = Images.FirstOrDefault()?.FileName
                                } : null,
                                PhotoGallery = Images.Any() ? Images.Select(x => new StoryImageDto()
                                {
                                    File = x.ImageString,
                                    FileName = x.FileName
                                }).ToList() : null
                            };

                            // A fresh file name under the app data directory, made from the
                            // current UTC tick count plus the source extension, so repeated trims
                            // do not overwrite one another.
                            var trimmedVideoPath = Path.Combine(FileSystem.AppDataDirectory,
                             $"{DateTime.UtcNow.Ticks}{Path.GetExtension(_tempVideo.FullPath)}");

                            // If the user never trimmed, the video is still cut from LowerValue to
                            // UpperValue so the selected range is used. Either way the upload
                            // reads trimmedVideoPath.
                            if (!_isTrimmed)
                            {
                                // Start and length are passed in milliseconds from whole seconds.
                                // LowerValue 12.8 and UpperValue 70.4 give a start of 12000 and a
                                // length of (70 − 12) × 1000 = 58000.
                                await _videoTrimmingService.TrimAsync((int)LowerValue * 1000, (((int)UpperValue - (int)LowerValue) * 1000),
                                    _tempVideo.FullPath, trimmedVideoPath);
                                // The generated file is queued for deletion once the upload
                                // finishes. In the else branch Video is the file
                                // ExecuteTrimVideoCommand produced, which that command already
                                // queued.
                                listToRemove.Add(trimmedVideoPath);
                            }
                            else
                                trimmedVideoPath = Video;
                            
                            // The DTO and the video path are written to SecureStorage before the
                            // worker starts; VideoStoryUploadiOS removes them again once the story
                            // is saved.
                            await SecureStorage.SetAsync("story", JsonConvert.SerializeObject(createStoryDtoiOS));
                            await SecureStorage.SetAsync("video", trimmedVideoPath);

                            // VideoStoryUploadiOS catches its own exceptions, so StopWorker is
                            // reached whether or not the upload succeeds.
                            _backgroundWorker.StartWorker(async () =>
                            {
                                await VideoStoryUploadiOS(createStoryDtoiOS, trimmedVideoPath);
                                _backgroundWorker.StopWorker();
                            });
                        }
                        else
                        {
                            // On this branch nothing is snapshotted here; VideoStoryUploadAndroid
                            // builds its DTO from the properties as they are when the worker runs.
                            _backgroundWorker.StartWorker(async () =>
                            {
                                await VideoStoryUploadAndroid();
                                _backgroundWorker.StopWorker();
                            });
                        }

                        // The page goes back as soon as the worker starts and reports that an
                        // upload has begun. The worker's own success path then navigates back a
                        // second time with CreateStorySuccess.
                        var navigationParameters = new NavigationParameters
                        {
                            {Parameters.UploadVideoStoryStarted, true}
                        };
                        await NavigationService.GoBackAsync(navigationParameters);

                    }
                    else 
                    {
                        // The same DTO shape as the iOS video branch, minus the video id, because
                        // no video is attached.
                        var createStoryDto = new CreateStoryDto
                        {
                            Title = Title,
                            Description = Text,
                            TagIds = Tags?.Select(x => x.Id).ToList(),
                            PublishStory = true,
                            ChallengeId = Challenge?.Id,
                            CoverPhoto = Images.Any() ? new StoryImageDto()
                            {
                                File = Images.FirstOrDefault()?.ImageString,
                                FileName = Images.FirstOrDefault()?.FileName
                            } : null,
                            PhotoGallery = Images.Any() ? Images.Select(x => new StoryImageDto()
                            {
                                File = x.ImageString,
                                FileName = x.FileName
                            }).ToList() : null
                        };


                        // On success the caller receives CreateStorySuccess and the page closes.
                        // On failure the server's message is shown and logged, and the user can
                        // edit and retry.
                        var result = await _storiesService.SaveStory(createStoryDto);
                        if (result.IsRequestSuccessful)
                        {
                            var navigationParameters = new NavigationParameters
                            {
                                {Parameters.CreateStorySuccess, true}
                            };

                            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.NewStory);
                            await NavigationService.GoBackAsync(navigationParameters, useModalNavigation: true,
                                animated: true);
                        }
                        else
                        {
                            _toastService.ShowToast(ToastType.Error, "Error", result.ResponseMessage, "", "", "\uF071", null);
                            App.Logger.Log("Error submitting a story! => Response message is =>  " +
                                           result?.ResponseMessage);
                        }
                    }
                }
                else
                {
                    // A discussion carries only the message and the images; title, tags and
                    // challenge are not sent.
                    var createDiscussionDto = new CreateDiscussionDto
                    {
                        Message = Text,
                        CoverPhoto = Images.Any() ? new StoryImageDto()
                        {
                            File = Images.FirstOrDefault()?.ImageString,
                            FileName = Images.FirstOrDefault()?.FileName
                        } : null,
                        PhotoGallery = Images.Any() ? Images.Select(x => new StoryImageDto()
                        {
                            File = x.ImageString,
                            FileName = x.FileName
                        }).ToList() : null
                    };

                    // Posted to the group whose id came from navigation; the success flag differs
                    // from the story flag so the caller can tell the two apart.
                    var result = await _groupsService.CreateDiscussion(_groupId, createDiscussionDto);
                    if (result.IsRequestSuccessful)
                    {
                        var navigationParameters = new NavigationParameters
                        {
                            {Parameters.CreateDiscussionSuccess, true}
                        };

                        App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.NewDiscussion);
                        await NavigationService.GoBackAsync(navigationParameters, useModalNavigation: true,
                            animated: true);
                    }
                    else
                    {
                        _toastService.ShowToast(ToastType.Error, "Error", result.ResponseMessage, "", "", "\uF071", null);
                        App.Logger.Log("Error submitting a discussion! => Response message is =>  " +
                                       result?.ResponseMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception on the synchronous part of submit, including an iOS trim failure,
                // is logged and shown as a toast with its message.
                ex.Log();
                _toastService.ShowToast(ToastType.Error, "Error", ex.Message, "", "", "\uF071", null);
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs inside the background worker with a DTO built by the submit command. If a picked
        /// video exists it creates a TUS upload sized to the file, keeps the upload URL and video
        /// id in SecureStorage, uploads the file and stores the id in the DTO. The story is then
        /// saved, storage keys and generated files are removed, and the user is navigated back or
        /// shown the error. Every exception is caught and logged here.
        /// </summary>
        private async Task VideoStoryUploadiOS(CreateStoryDto createStoryDto, string trimmedVideoPath)
        {
            try
            {
                if (_tempVideo != null)
                {
                    var file = new FileInfo(trimmedVideoPath);

                    Console.WriteLine("----------\n\nFILE PREPPED----------\n\n");
                    // The bearer header is added only once to the shared client, so a second
                    // upload does not try to add the same key again; the token is chosen by
                    // App.IsProd.
                    if (!_cmTusClient.AdditionalHeaders.ContainsKey("Authorization"))
                    {
                        _cmTusClient.AdditionalHeaders.Add("Authorization", "Bearer " +
                            (App.IsProd ? AppConfig.ProdCloudflare : AppConfig.QACloudflare));
                    }

                    (var fileUrl, var videoId) = await _cmTusClient.CreateAsync($"" +
                            AppConfig.StreamAddress, file.Length);

                    Console.WriteLine("----------\n\nTUS CLIENT CREATED FILE----------\n\n");

                    await SecureStorage.SetAsync("fileUrl", fileUrl);
                    await SecureStorage.SetAsync("videoId", videoId);

                    Console.WriteLine("----------\n\nFSAVED TO STORAGE----------\n\n");

                    await _cmTusClient.UploadAsync(fileUrl, file.OpenRead(), 20);

                    Console.WriteLine("----------\n\nTUS CLIENT UPLOADED FILE----------\n\n");

                    // The video id is what links the saved story to the uploaded video.
                    createStoryDto.CloudflareVideoUid = videoId;
                }

                // The story is saved even when _tempVideo is null, just without a video id.
                var result = await _storiesService.SaveStory(createStoryDto);

                Console.WriteLine("----------\n\nSTORY SAVED IN DB----------\n\n");

                SecureStorage.Remove("video");
                SecureStorage.Remove("story");
                SecureStorage.Remove("videoTrimmed");
                SecureStorage.Remove("fileUrl");
                SecureStorage.Remove("videoId");

                // Deletes every generated trimmed file that still exists; clearing the list
                // afterwards keeps the next submit from touching paths that are already gone.
                foreach (var pathToRemove in listToRemove)
                {
                    if (File.Exists(pathToRemove))
                        File.Delete(pathToRemove);
                }

                listToRemove.Clear();

                if (result.IsRequestSuccessful)
                {
                    var navigationParameters = new NavigationParameters
                    {
                        {Parameters.CreateStorySuccess, true}
                    };

                    App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.NewStory);
                    await NavigationService.GoBackAsync(navigationParameters, useModalNavigation: true,
                        animated: true);
                }
                else
                {
                    _toastService.ShowToast(ToastType.Error, "Error", result.ResponseMessage, "", "", "\uF071", null);
                    App.Logger.Log("Error submitting a story! => Response message is =>  " +
                                   result?.ResponseMessage);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
                System.Console.WriteLine("----------\n\n" + ex.Message + "----------\n\n");
            }
        }

        /// <summary>
        /// Runs inside the background worker. It builds the DTO from the current properties, and if
        /// a video was picked it compresses Video into a new file in the app data directory,
        /// uploads that file through the TUS client and stores the returned id. It then saves the
        /// story, deletes generated files and navigates back or shows the error. No trim happens
        /// here: Video is compressed as it stands, whether it is the original or an earlier trim
        /// result.
        /// </summary>
        private async Task VideoStoryUploadAndroid()
        {
            var createStoryDto = new CreateStoryDto
            {
                Title = Title,
                Description = Text,
                TagIds = Tags?.Select(x => x.Id).ToList(),
                PublishStory = true,
                ChallengeId = Challenge?.Id,
                CoverPhoto = Images.Any() ? new StoryImageDto()
                {
                    File = Images.FirstOrDefault()?.ImageString,
                    FileName = Images.FirstOrDefault()?.FileName
                } : null,
                PhotoGallery = Images.Any() ? Images.Select(x => new StoryImageDto()
                {
                    File = x.ImageString,
                    FileName = x.FileName
                }).ToList() : null
            };

            if (_tempVideo != null)
            {
                var trimmedVideoPath = Path.Combine(FileSystem.AppDataDirectory,
                    $"{DateTime.UtcNow.Ticks}{Path.GetExtension(_tempVideo.FullPath)}");

                // Queued before compression starts, so the output file is deleted after the save
                // whether or not compression filled it.
                listToRemove.Add(trimmedVideoPath);

                if (Video.Contains("ms-appdata:///temp/"))
                {
                    // Removes the prefix CaptureVideo added, turning the value back into the plain
                    // FullPath for the compressor. Assigning Video also runs its setter's delayed
                    // notifications.
                    Video = Video.Substring("ms-appdata:///temp/".Length);
                }

                await _videoCompression.CompressFile(Video, trimmedVideoPath);

                var file = new FileInfo(trimmedVideoPath);

                // The same one-time Authorization header setup as in VideoStoryUploadiOS, since
                // both use the same client instance.
                if (!_cmTusClient.AdditionalHeaders.ContainsKey("Authorization"))
                {
                    _cmTusClient.AdditionalHeaders.Add("Authorization", "Bearer " +
                        (App.IsProd ? AppConfig.ProdCloudflare : AppConfig.QACloudflare));
                }

                (var fileUrl, var videoId) = await _cmTusClient.CreateAsync($"" +
                        AppConfig.StreamAddress, file.Length);

                await _cmTusClient.UploadAsync(fileUrl, file.OpenRead(), 20);

                createStoryDto.CloudflareVideoUid = videoId;
            }


            var result = await _storiesService.SaveStory(createStoryDto);


            foreach (var pathToRemove in listToRemove)
            {
                if (File.Exists(pathToRemove))
                    File.Delete(pathToRemove);
            }
            listToRemove.Clear();

            if (result.IsRequestSuccessful)
            {
                var navigationParameters = new NavigationParameters
                {
                    {Parameters.CreateStorySuccess, true}
                };

                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.NewStory);
                await NavigationService.GoBackAsync(navigationParameters, useModalNavigation: true,
                    animated: true);
            }
            else
            {
                _toastService.ShowToast(ToastType.Error, "Error", result.ResponseMessage, "", "", "\uF071", null);
                App.Logger.Log("Error submitting a story! => Response message is =>  " +
                               result?.ResponseMessage);
            }
        }

        /// <summary>
        /// Unlinks the challenge completely, so the next submit sends a null ChallengeId.
        /// </summary>
        private void ExecuteCloseChallengeBanner()
        {
            ChallengeSet = false;
            ShowChallengeBanner = false;
            Challenge = null;
        }

        /// <summary>
        /// Opens the gallery with a selection limit of 5 per pick. Images from repeated picks
        /// accumulate in Images. Each file is read into memory, resized, kept as Base64 for the
        /// DTOs and exposed as an ImageSource for the preview.
        /// </summary>
        private async Task ExecuteAddImages()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered AddImages");

            try
            {
                var mediaResult =  await NativeMedia.MediaGallery.PickAsync(
                    new NativeMedia.MediaPickRequest(5, NativeMedia.MediaFileType.Image)
                    {
                        PresentationSourceBounds = System.Drawing.Rectangle.Empty,
                        UseCreateChooser = true,
                        Title = "Please select an image"
                    });
                // Cancelling the picker or choosing nothing returns early; finally still clears
                // IsBusy.
                if (mediaResult == null || mediaResult.Files == null || !(mediaResult.Files.Any()))
                    return;

                foreach (var item in mediaResult.Files)
                {
                    var imageStream = await item.OpenReadAsync();

                    byte[] imageByteArray;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // copy the content of the opened stream
                        imageStream.CopyTo(ms);

                        // Convert the memory stream into a byte array
                        imageByteArray = ms.ToArray();
                    }
                    imageStream.Dispose();
                    // The resizer is given 2048 by 2048 as its size arguments; only its output is
                    // stored and previewed.
                    imageByteArray = _imageResizerService.ResizeImage(imageByteArray, 2048, 2048);
                    var imageString = Convert.ToBase64String(imageByteArray);
                    // The preview reads a fresh stream over the resized image bytes.
                    var imageSource = ImageSource.FromStream(() => new MemoryStream(imageByteArray));

                    Images.Add(new ImageModel
                    {
                        ImageSource = imageSource,
                        ImageString = imageString,
                        FileName = item.NameWithoutExtension + "." + item.Extension
                    });

                    item.Dispose();

                }
                // Recomputed after the batch, so ImagesSet stays true if earlier picks already
                // added images.
                ImagesSet = Images.Any();
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Opens the challenge popup. The IsBusy guard stops a double tap from pushing it twice.
        /// </summary>
        private async Task ExecuteConnectToChallenge()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered ConnectToChallenge");

            try
            {
                await NavigationService.NavigateAsync(Pages.AddToChallengePopup);
            }
            catch (Exception ex)
            {
                ex.Log();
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
                // Passes the ids of the tags already chosen, or null when none are set;
                // OnNavigatedTo reads a Parameters.Interests list when navigation returns to this
                // page.
                var navigationParameter = new NavigationParameters
                {
                    { Parameters.Interests, Tags?.Select(x => x.Id).ToList() }
                };

                await NavigationService.NavigateAsync(Pages.AddTagsToStoryPopup, navigationParameter);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The cast holds because the constructor creates SubmitStoryCommand as a Xamarin Command;
        /// ChangeCanExecute makes the view re-query SubmitStoryValid.
        /// </summary>
        private void RaiseSubmitCommandCanExecuteChanged()
        {
            ((Command)SubmitStoryCommand).ChangeCanExecute();
        }

        private void ExecuteRemoveImageCommand(ImageModel image)
        {
           Images.Remove(image);
           // ImagesSet is recomputed so removing the last image clears the flag.
           ImagesSet = Images.Any();
        }

        /// <summary>
        /// Shows a two-option popup and runs the callback of the option whose Id comes back. The
        /// callback's work is not awaited here, so IsBusy is released while the capture or pick may
        /// still be running.
        /// </summary>
        private async Task ExecuteAddVideoCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered AddVideoCommand");

            try
            {
                List<SelectableItem> selections = new()
                {
                    new SelectableItem
                    {
                        Id = 1,
                        Icon = "\uF03D",
                        Text = "Record a video",
                        Callback = async () => await CaptureVideo()
                    },
                    new SelectableItem
                    {
                        Id = 2,
                        Icon = "\uF15B",
                        Text = "Pick a video from gallery",
                        Callback = async () => await PickVideoFromGallery()
                    },
                };

                NavigationParameters navigationParameters = new()
                {
                    { Parameters.Options, selections },
                    { Parameters.Title, "Add video" },
                    { Parameters.HelpText, "Video must be shorter than 3 minutes. You can edit it in app after adding it." }
                };

                var result = await _popupDialogService.DisplayAsync(Pages.SelectionPopup, navigationParameters);

                // A dismissed popup returns null or no selection, and nothing happens.
                if (result != null && result.TryGetValue(Parameters.Selection, out int selectedId))
                {
                    selections.First(x => x.Id == selectedId).Callback.Invoke();
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task CaptureVideo()
        {
            try
            {
                ShowLoader = true;
                var fileResult = await MediaPicker.CaptureVideoAsync();
                _tempVideo = fileResult;
                if (fileResult != null)
                {
                    Video = "ms-appdata:///temp/" + _tempVideo.FullPath;
                    //on Android, we force the new video because  video value cannot change to the same value
                    if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        await Task.Delay(200);
                        RaisePropertyChanged(nameof(Video));
                        RaisePropertyChanged(nameof(Video));
                    }

                    RaiseSubmitCommandCanExecuteChanged();
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                ShowLoader = false;
            }
        }

        /// <summary>
        /// Deflates a byte array at the optimal level. The result is read only after the
        /// DeflateStream is disposed, because disposal flushes the last compressed bytes;
        /// MemoryStream.ToArray still works after the output stream is closed.
        /// </summary>
        public static byte[] Compress(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            using (DeflateStream dstream = new DeflateStream(output, System.IO.Compression.CompressionLevel.Optimal))
            {
                dstream.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }

        /// <summary>
        /// Same flow as CaptureVideo, except that Video is the picked file's plain FullPath without
        /// the prefix and the page's ShowLoading flag is used.
        /// </summary>
        private async Task PickVideoFromGallery()
        {
            try
            {
                ShowLoading = true;
                var fileResult = await MediaPicker.PickVideoAsync();
                _tempVideo = fileResult;
                if (fileResult != null)
                {
                    Video = fileResult.FullPath;
                    //on Android, we force the new video because  video value cannot change to the same value
                    if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        await Task.Delay(200);
                        RaisePropertyChanged(nameof(Video));
                        RaisePropertyChanged(nameof(Video));
                    }

                    RaiseSubmitCommandCanExecuteChanged();
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                ShowLoading = false;
            }
        }

        /// <summary>
        /// Clears both the displayed path and the source, and resets _isTrimmed so the next video
        /// is treated as untrimmed on iOS submit.
        /// </summary>
        private void ExecuteRemoveVideoCommand()
        {
            try
            {
                _tempVideo = null;
                Video = null;
                _isTrimmed = false;

                RaiseSubmitCommandCanExecuteChanged();
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Toggles edit mode. Leaving it discards the selected range and restores the full clip:
        /// with VideoLength 95, LowerValue 10 and UpperValue 60, toggling off gives LowerValue 0
        /// and UpperValue 95.
        /// </summary>
        private void ExecuteEditVideoCommand()
        {
            try
            {
                EditMode = !EditMode;
                if (!EditMode)
                {
                    LowerValue = 0;
                    UpperValue = VideoLength;
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Cuts the selected range from _tempVideo into a new file. On success it queues that file
        /// for deletion, marks the video as trimmed and points Video at the new file. It also
        /// shifts the range to start at zero so it describes the trimmed clip. On failure a toast
        /// is shown and nothing changes.
        /// </summary>
        private async Task ExecuteTrimVideoCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered TrimVideoCommand");

            try
            {
                ShowLoading = true;

                var trimmedVideoPath = Path.Combine(FileSystem.AppDataDirectory,
                    $"{DateTime.UtcNow.Ticks}{Path.GetExtension(_tempVideo.FullPath)}");

                // Arguments are start and length in milliseconds from whole seconds, the same
                // conversion the iOS submit path uses.
                if (await _videoTrimmingService.TrimAsync((int)LowerValue * 1000, (((int)UpperValue - (int)LowerValue) * 1000),
                 _tempVideo.FullPath, trimmedVideoPath))
                {
                    listToRemove.Add(trimmedVideoPath);
                    _isTrimmed = true;
                    Video = null;
                    // UpperValue must shrink before LowerValue is zeroed. LowerValue 20 and
                    // UpperValue 80 become 0 and 60, matching the 60-second trimmed file.
                    UpperValue -= LowerValue;
                    LowerValue = 0;
                    Video = trimmedVideoPath;
                    // VideoLength takes UpperValue as it stands after trimming; UpperValue has
                    // been moved back by the old LowerValue above.
                    VideoLength = UpperValue;
                    // Leaving edit mode here does not go through ExecuteEditVideoCommand, so the
                    // shifted range is kept rather than reset.
                    EditMode = false;

                    RaiseSubmitCommandCanExecuteChanged();
                }
                else
                {
                    // The range, Video and _isTrimmed stay as they were, so the user can adjust
                    // the range and try again.
                    _toastService.ShowToast(ToastType.Error, "", "Error trimming video.", "", "", "");
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                // Both flags are released on every path, including an exception from the trimming
                // service.
                IsBusy = false;
                ShowLoading = false;
            }
        }
    }
}
