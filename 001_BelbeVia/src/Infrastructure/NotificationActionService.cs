/*
 * Routes a push notification to a details page chosen by its NotificationType string, passing the
 * resource or group id as a Prism navigation parameter. RouteNotification picks the target, and
 * each private Navigate method builds the parameters and queues a modal navigation on the main
 * thread. Types not listed in the switch fall through and do nothing. Failures are sent to the
 * error log rather than thrown to the caller.
 */
using System;
using BelbeVia.Helpers;
using BelbeVia.Models.Infrastructure;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelbeVia.Infrastructure
{
    public class NotificationActionService : INotificationActionService
    {
        private readonly INavigationService _navigationService;
        public NotificationActionService(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Cases listed together share a target: both challenge types open challenge details, and a
        /// new comment on a discussion or a reply opens discussion details. A null model throws
        /// inside the try and is only logged.
        /// </summary>
        public void RouteNotification(NotificationModel model)
        {
            try
            {
                switch (model.NotificationType)
                {
                    case "NewChallenge":
                    case "ChallengePendingReminder":
                        NavigateToChallengeDetails(model.ResourceId);
                        break;
                    case "NewContentAvailable":
                        NavigateToContentDetails(model.ResourceId);
                        break;
                    case "ShareStoryReminder":
                        NavigateToAddStory(model.ResourceId);
                        break;
                    case "NewComment":
                        NavigateToStoryDetails(model.ResourceId);
                        break;
                    // This type reads GroupId from the model instead of ResourceId.
                    case "NewDiscussionAvailable":
                        NavigateToGroupDetails(model.GroupId);
                        break;
                    case "NewCommentOnDiscussion":
                    case "NewReply":
                        NavigateToDiscussionDetails(model.ResourceId, model.GroupId);
                        break;
                }
            }
            catch (Exception e)
            {
                e.Log();
            }

        }

        /// <summary>
        /// ResourceId goes under the DiscussionId key and GroupId under the GroupId key, so the
        /// page gets both ids in one parameter set.
        /// </summary>
        private void NavigateToDiscussionDetails(string resourceId,string groupId)
        {
            try
            {
                // BeginInvokeOnMainThread only queues the lambda, so this method returns before
                // navigation happens, and an exception thrown inside the async lambda is not
                // caught by this try, which covers only the queuing.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var navigationParam = new NavigationParameters
                    {
                        { Parameters.DiscussionId, resourceId },
                        { Parameters.GroupId, groupId }
                    };
                    // Every target in this class is pushed with useModalNavigation true, so each
                    // opens as a modal over the current stack.
                    await _navigationService.NavigateAsync(Pages.DiscussionDetails, navigationParam, useModalNavigation: true);
                });
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        /// <summary>
        /// The argument is the model's GroupId, sent under the GroupId key.
        /// </summary>
        private void NavigateToGroupDetails(string resourceId)
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var navigationParam = new NavigationParameters
                    {
                        { Parameters.GroupId, resourceId }
                    };
                    await _navigationService.NavigateAsync(Pages.GroupDetailsPage, navigationParam, useModalNavigation: true);
                });
            }
            catch (Exception e)
            {
                e.Log();
            }
        }
        private void NavigateToStoryDetails(string resourceId)
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var navigationParam = new NavigationParameters
                    {
                        { Parameters.StoryId, resourceId }
                    };
                    await _navigationService.NavigateAsync(Pages.StoryDetailsPage, navigationParam, useModalNavigation: true);
                });
            }
            catch (Exception e)
            {
                e.Log();
            }
        }
       
        private void NavigateToChallengeDetails(string resourceId)
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var navigationParam = new NavigationParameters
                    {
                        { Parameters.ChallengeId, resourceId }
                    };
                    await _navigationService.NavigateAsync(Pages.ChallengeDetailsPage, navigationParam, useModalNavigation: true);
                });
            }
            catch (Exception e)
            {
                e.Log();
            }
        }
        private void NavigateToContentDetails(string resourceId)
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var navigationParam = new NavigationParameters
                    {
                        { Parameters.ContentId, resourceId }
                    };
                    await _navigationService.NavigateAsync(Pages.ContentDetailsPage, navigationParam, useModalNavigation: true);
                });
            }
            catch (Exception e)
            {
                e.Log();
            }
        }
        private void NavigateToAddStory(string resourceId)
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The resource id is sent under the ChallengeId key, not a story key.
                    var navigationParam = new NavigationParameters
                    {
                        { Parameters.ChallengeId, resourceId }
                    };
                    await _navigationService.NavigateAsync(Pages.AddStoryPage, navigationParam, useModalNavigation: true);
                });
            }
            catch (Exception e)
            {
                e.Log();
            }
        }
    }
}
