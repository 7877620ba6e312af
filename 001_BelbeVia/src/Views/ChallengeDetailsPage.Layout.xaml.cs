/*
 * Builds the challenge details page in code, binding it to challenge properties and commands, with
 * a scrolling header and content, overlay controls, and an action footer.
 */
using BelbeVia.Controls;
using BelbeVia.Helpers;
using BelbeVia.ViewModels;
using FFImageLoading.Forms;
using Plugin.Connectivity;
using Prism.Common;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class ChallengeDetailsPage : BaseContentPage
    {
        System.Timers.Timer previewScrollTimer;
        double lastScrollDirection;

        private void InitializeComponent()
        {
            challengeDetailsPage = this;

            video = new WebView();
            video.SetBinding(WebView.SourceProperty, "VideoSource");

            videoIOS = new InlineVideoWebView();
            videoIOS.SetBinding(WebView.SourceProperty, "VideoSource");

            var backgroundImage = new CachedImage { Aspect = Aspect.AspectFill };
            backgroundImage.SetBinding(CachedImage.SourceProperty, "Challenge.Photo");

            blogImage = new CachedImage { Aspect = Aspect.AspectFill };
            blogImage.SetBinding(CachedImage.SourceProperty, "Challenge.Photo");

            var header = new Grid();
            header.SetBinding(VisualElement.IsVisibleProperty, "Challenge.IsPersonalChallenge");
            header.Children.Add(backgroundImage);
            header.Children.Add(video);
            header.Children.Add(videoIOS);
            header.Children.Add(blogImage);

            var undoButton = new Button { Text = "Undo" };
            undoButton.SetBinding(Button.CommandProperty, "UndoCompleteChallengeCommand");

            var personalLabel = new Label { Text = "Personal challenge" };
            personalLabel.SetBinding(VisualElement.IsVisibleProperty, "Challenge.IsPersonalChallenge");

            nonFullscreenLabel = new Label { FontAttributes = FontAttributes.Bold };
            nonFullscreenLabel.SetBinding(Label.TextProperty, "Challenge.Title");

            fullscreenLabel = new Label();

            var infoLabel = new Label { TextType = TextType.Html };
            infoLabel.SetBinding(Label.TextProperty, "Challenge.InfoText", BindingMode.OneWay);

            var tagsView = new CollectionView { ItemsLayout = LinearItemsLayout.Horizontal };
            tagsView.SetBinding(ItemsView.ItemsSourceProperty, "Challenge.Tags");

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, "Challenge.Description");

            var acceptedLabel = new Label();
            acceptedLabel.SetBinding(Label.TextProperty, "Challenge.Accepted", stringFormat: "{0}");

            var completedLabel = new Label();
            completedLabel.SetBinding(Label.TextProperty, "Challenge.Completed", stringFormat: "{0}");

            var statsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { acceptedLabel, completedLabel }
            };
            statsLayout.SetBinding(VisualElement.IsVisibleProperty, "Challenge.IsPersonalChallenge");

            var relatedContentView = new CollectionView { ItemTemplate = CreateContentCardTemplate() };
            relatedContentView.SetBinding(ItemsView.ItemsSourceProperty, "RelatedContentList");

            var relatedContentLayout = new StackLayout { Children = { relatedContentView } };
            relatedContentLayout.SetBinding(VisualElement.IsVisibleProperty, "HasRelatedContent");

            var relatedStoriesView = new CollectionView { ItemTemplate = new DataTemplate(CreateStoryControl) };
            relatedStoriesView.SetBinding(ItemsView.ItemsSourceProperty, "RelatedStories");

            var relatedStoriesLayout = new StackLayout { Children = { relatedStoriesView } };
            relatedStoriesLayout.SetBinding(VisualElement.IsVisibleProperty, "HasRelatedStories");

            var contentLayout = new StackLayout
            {
                Children =
                {
                    undoButton,
                    personalLabel,
                    nonFullscreenLabel,
                    infoLabel,
                    tagsView,
                    descriptionLabel,
                    statsLayout,
                    relatedContentLayout,
                    relatedStoriesLayout
                }
            };

            mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            mainGrid.Children.Add(header, 0, 0);
            mainGrid.Children.Add(contentLayout, 0, 1);

            scrollView = new CmScrollView { Content = mainGrid };

            var backButton = new Button { Text = "Back", HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };
            backButton.SetBinding(Button.CommandProperty, "GoBackCommand");

            var beginButton = new Button { Text = "Begin" };
            beginButton.SetBinding(Button.CommandProperty, "BeginChallengeCommand");

            var skipButton = new Button { Text = "Skip" };
            skipButton.SetBinding(Button.CommandProperty, "SkipChallengeCommand");

            var completeButton = new Button { Text = "Complete" };
            completeButton.SetBinding(Button.CommandProperty, "CompleteChallengeCommand");

            var shareStoryButton = new Button { Text = "Share story" };
            shareStoryButton.SetBinding(Button.CommandProperty, "ShareStoryCommand");

            var footer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { beginButton, skipButton, completeButton, shareStoryButton }
            };

            topGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            topGrid.Children.Add(scrollView, 0, 0);
            topGrid.Children.Add(backButton, 0, 0);
            topGrid.Children.Add(fullscreenLabel, 0, 0);
            topGrid.Children.Add(footer, 0, 1);

            SetValue(PageContentProperty, topGrid);
        }
    }
}
