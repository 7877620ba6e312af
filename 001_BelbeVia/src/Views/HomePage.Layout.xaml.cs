/*
 * Builds the home page in code as a pull-to-refresh story list, with challenge stats, the newest
 * content and the newest challenge in its header and a see-all button in its footer.
 */
using BelbeVia.Controls;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class HomePage : BaseContentPage
    {
        private HomePage page;
        private Grid statsGrid;
        private Label challengeTitle;
        private ChallengeCard challenge;
        private StackLayout allStoriesBtn;

        private void InitializeComponent()
        {
            page = this;

            var navBarBrush = new LinearGradientBrush
            {
                EndPoint = new Point(0, 1)
            };
            navBarBrush.GradientStops.Add(new GradientStop { Offset = 0f, Color = Color.FromRgba(0d, 0d, 0d, 1d) });
            navBarBrush.GradientStops.Add(new GradientStop { Offset = 1f, Color = Color.FromHex("#AA000000") });
            SetValue(NavBarBackgroundProperty, navBarBrush);

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = FindResource<Style>("SmallTitleLabelStyle"),
                Text = "WHAT'S NEW",
                VerticalOptions = LayoutOptions.Center
            };
            SetValue(TitleViewProperty, titleLabel);

            var storiesList = new ListView(ListViewCachingStrategy.RecycleElementAndDataTemplate)
            {
                BackgroundColor = FindResource<Color>("blackColor"),
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true
            };
            storiesList.SetBinding(ListView.IsRefreshingProperty, "ShowLoader");
            storiesList.SetBinding(ListView.ItemsSourceProperty, "Stories");
            storiesList.SetBinding(ListView.RefreshCommandProperty, "ReloadCommand");
            storiesList.SelectionMode = ListViewSelectionMode.None;
            storiesList.SeparatorVisibility = SeparatorVisibility.None;
            storiesList.VerticalOptions = LayoutOptions.FillAndExpand;

            var header = new StackLayout
            {
                Padding = new Thickness(0, 60, 0, 0),
                Spacing = 0
            };

            statsGrid = new Grid
            {
                Margin = new Thickness(16, 12, 16, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            statsGrid.SetBinding(IsVisibleProperty, new Binding("HideUserStats", converter: FindResource<IValueConverter>("inverter")));

            var completedFrame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex("#002618"),
                BorderColor = Color.Transparent,
                CornerRadius = 16f,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsClippedToBounds = true
            };
            var completedTap = new TapGestureRecognizer();
            completedTap.SetBinding(TapGestureRecognizer.CommandProperty, "NavigateToMyChallenges");
            completedTap.CommandParameter = true;
            completedFrame.GestureRecognizers.Add(completedTap);

            var completedStack = new StackLayout
            {
                Padding = new Thickness(16),
                Spacing = 4
            };
            var completedCount = new Label
            {
                Margin = new Thickness(0),
                FontFamily = "regular",
                FontSize = 48,
                HorizontalOptions = LayoutOptions.Center
            };
            completedCount.SetBinding(Label.TextProperty, "ChallengesCompleted");
            completedCount.TextColor = FindResource<Color>("accentColor1");
            completedCount.VerticalOptions = LayoutOptions.Center;
            completedStack.Children.Add(completedCount);

            var completedCaption = new Label
            {
                Margin = new Thickness(0),
                FontFamily = "bold",
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "CHALLENGES\nCOMPLETED",
                TextColor = FindResource<Color>("accentColor1"),
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start
            };
            completedStack.Children.Add(completedCaption);
            completedFrame.Content = completedStack;
            statsGrid.Children.Add(completedFrame);

            var acceptedFrame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = FindResource<Color>("accentColor11"),
                BorderColor = Color.Transparent,
                CornerRadius = 16f,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsClippedToBounds = true
            };
            Grid.SetColumn(acceptedFrame, 1);
            var acceptedTap = new TapGestureRecognizer();
            acceptedTap.SetBinding(TapGestureRecognizer.CommandProperty, "NavigateToMyChallenges");
            acceptedTap.CommandParameter = false;
            acceptedFrame.GestureRecognizers.Add(acceptedTap);

            var acceptedStack = new StackLayout
            {
                Padding = new Thickness(16),
                Spacing = 4
            };
            var acceptedCount = new Label
            {
                Margin = new Thickness(0),
                FontFamily = "regular",
                FontSize = 48,
                HorizontalOptions = LayoutOptions.Center
            };
            acceptedCount.SetBinding(Label.TextProperty, "ChallengesAccepted");
            acceptedCount.TextColor = FindResource<Color>("accentColor10");
            acceptedCount.VerticalOptions = LayoutOptions.Center;
            acceptedStack.Children.Add(acceptedCount);

            var acceptedCaption = new Label
            {
                Margin = new Thickness(0),
                FontFamily = "bold",
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "CHALLENGES\nACCEPTED",
                TextColor = FindResource<Color>("accentColor10"),
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start
            };
            acceptedStack.Children.Add(acceptedCaption);
            acceptedFrame.Content = acceptedStack;
            statsGrid.Children.Add(acceptedFrame);
            header.Children.Add(statsGrid);

            var contentTitle = new Label
            {
                Margin = new Thickness(16, 32, 16, 24),
                Style = FindResource<Style>("Heading1LabelStyle"),
                Text = "Newest Content",
                TextColor = FindResource<Color>("neutral1Color")
            };
            header.Children.Add(contentTitle);

            var topContent = new MainContentControl();
            topContent.SetBinding(MainContentControl.NameProperty, "TopContent.Title");
            topContent.SetBinding(MainContentControl.ArticleProperty, "TopContent.ExcerptCleaned");
            topContent.SetBinding(MainContentControl.AuthorImageProperty, "TopContent.Author.Image");
            topContent.SetBinding(MainContentControl.AuthorNameProperty, "TopContent.Author.DisplayName");
            topContent.SetBinding(MainContentControl.CommentCountProperty, "TopContent.StatsModel.Comments");
            topContent.SetBinding(MainContentControl.ContentIdProperty, "TopContent.Id");
            topContent.SetBinding(MainContentControl.DateTextProperty, "TopContent.DateText");
            topContent.SetBinding(HeightRequestProperty, new Binding("Height", converter: FindResource<IValueConverter>("heightConverter"), source: page));
            topContent.SetBinding(MainContentControl.ImageProperty, "TopContent.FeaturePhoto");
            topContent.SetBinding(MainContentControl.IsLikedProperty, "TopContent.IsLiked");
            topContent.SetBinding(MainContentControl.LikeCommandProperty, new Binding("BindingContext.LikeCommand", source: page));
            topContent.SetBinding(MainContentControl.LikeCountProperty, "TopContent.StatsModel.Likes");
            topContent.SetBinding(MainContentControl.TagsProperty, "TopContent.Tags");
            var contentTap = new TapGestureRecognizer();
            contentTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ContentTappedCommand", source: page));
            contentTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "TopContent");
            topContent.GestureRecognizers.Add(contentTap);
            header.Children.Add(topContent);

            challengeTitle = new Label
            {
                Margin = new Thickness(16, 32, 16, 24),
                Style = FindResource<Style>("Heading1LabelStyle"),
                Text = "Newest Challenge",
                TextColor = FindResource<Color>("neutral1Color")
            };
            header.Children.Add(challengeTitle);

            challenge = new ChallengeCard();
            challenge.SetBinding(ChallengeCard.TitleProperty, "Challenge.Title");
            challenge.SetBinding(ChallengeCard.AcceptedCountProperty, "Challenge.Accepted");
            challenge.SetBinding(ChallengeCard.BadgeTextProperty, "Challenge.BadgeText");
            challenge.SetBinding(ChallengeCard.BadgeVisibleProperty, "Challenge.BadgeVisible");
            challenge.SetBinding(ChallengeCard.CompletedCountProperty, "Challenge.Completed");
            challenge.SetBinding(ChallengeCard.ExcerptProperty, "Challenge.DescriptionCleaned");
            challenge.SetBinding(ChallengeCard.ImageProperty, "Challenge.Photo");
            challenge.SetBinding(ChallengeCard.TagsProperty, "Challenge.Tags");
            var challengeTap = new TapGestureRecognizer();
            challengeTap.SetBinding(TapGestureRecognizer.CommandProperty, "ChallengeTappedCommand");
            challengeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Challenge");
            challenge.GestureRecognizers.Add(challengeTap);
            header.Children.Add(challenge);

            var storiesTitle = new Label
            {
                Margin = new Thickness(16, 32, 16, 24),
                Style = FindResource<Style>("Heading1LabelStyle"),
                Text = "Recent Stories",
                TextColor = FindResource<Color>("neutral1Color")
            };
            header.Children.Add(storiesTitle);
            storiesList.Header = header;

            storiesList.ItemTemplate = new DataTemplate(new StoryTemplate().LoadDataTemplate);

            allStoriesBtn = new StackLayout();
            var allStoriesButton = new Button
            {
                Margin = new Thickness(16, 20, 16, 8)
            };
            allStoriesButton.SetBinding(Button.CommandProperty, "ViewAllStoriesCommand");
            allStoriesButton.Style = FindResource<Style>("PrimaryButtonStyle");
            allStoriesButton.Text = "See All Stories";
            allStoriesButton.TextTransform = TextTransform.Uppercase;
            allStoriesBtn.Children.Add(allStoriesButton);
            storiesList.Footer = allStoriesBtn;

            SetValue(PageContentProperty, storiesList);
        }

        /// <summary>
        /// Checks page resources before application resources and returns default(T) for a missing
        /// key, so a missing Style comes back null.
        /// </summary>
        private T FindResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return (T)value;
            }

            return default(T);
        }
    }
}
