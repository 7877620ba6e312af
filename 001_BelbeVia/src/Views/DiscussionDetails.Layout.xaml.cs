/*
 * Builds the discussion page in code: the comment list fills rows 1–2 under a 60-unit title row,
 * with the discussion card as its header and a footer sized to the CanComment bar so that the bar
 * never covers the last comments.
 */
using BelbeVia.Controls;
using BelbeVia.Converters;
using BelbeVia.Partials;
using BelbeVia.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscussionDetails : BaseContentPage
    {
        private DiscussionDetails page;
        private StackLayout commentGrid;
        private Label nonFullscreenLabel;

        public DiscussionDetails()
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);
            IsCustomTitle = true;
        }

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "heightConverter", new HeightConverter() },
                { "inverter", new NegateBooleanConverter() }
            };

            page = this;
            On<iOS>().SetUseSafeArea(true);
            IsCustomTitle = true;

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(60) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            commentGrid = new StackLayout
            {
                BackgroundColor = GetResource<Color>("blackColor"),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(commentGrid, 2);
            commentGrid.SetBinding(VisualElement.IsVisibleProperty, "CanComment");

            // Comments list with the discussion as header
            var commentsView = new CollectionView
            {
                BackgroundColor = GetResource<Color>("blackColor"),
                HeightRequest = 1000,
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                RemainingItemsThreshold = 4,
                SelectionMode = SelectionMode.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            Grid.SetRow(commentsView, 1);
            Grid.SetRowSpan(commentsView, 2);
            commentsView.SetBinding(ItemsView.ItemsSourceProperty, "Comments");
            commentsView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "LoadMoreCommand");

            var headerLayout = new StackLayout { Margin = new Thickness(0, 0, 0, 24) };
            var discussionCard = new GroupDiscussionCard
            {
                Margin = new Thickness(16, 0, 16, 16),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            discussionCard.SetBinding(GroupDiscussionCard.AuthorImageProperty, "Discussion.Author.Image");
            discussionCard.SetBinding(GroupDiscussionCard.AuthorNameProperty, "Discussion.Author.DisplayName");
            discussionCard.SetBinding(GroupDiscussionCard.CommentsNumberProperty, "Discussion.Stats.Comments");
            discussionCard.SetBinding(GroupDiscussionCard.FormatedDateTimeProperty, "Discussion.DatePosted");
            discussionCard.SetBinding(GroupDiscussionCard.HasCommentsProperty, "Discussion.HasComments");
            discussionCard.SetBinding(GroupDiscussionCard.HasPhotoGalleryProperty, "Discussion.HasPhotoGallery");
            discussionCard.SetBinding(GroupDiscussionCard.HasTextProperty, "Discussion.HasDescription");
            discussionCard.SetValue(GroupDiscussionCard.IsFullViewProperty, true);
            discussionCard.SetBinding(GroupDiscussionCard.LikeCommandProperty, new Binding("BindingContext.LikeDiscussionCommand", source: page));
            discussionCard.SetBinding(GroupDiscussionCard.LikesCountProperty, "Discussion.Stats.Likes");
            discussionCard.SetBinding(GroupDiscussionCard.PhotoGalleryProperty, "Discussion.PhotoGallery");
            discussionCard.SetBinding(GroupDiscussionCard.TextProperty, "Discussion.Description");
            discussionCard.SetBinding(GroupDiscussionCard.TotalImageCountProperty, "Discussion.PhotoGalleryCount");
            headerLayout.Children.Add(discussionCard);
            commentsView.Header = headerLayout;

            var footerLayout = new StackLayout { BackgroundColor = GetResource<Color>("blackColor") };
            footerLayout.SetBinding(VisualElement.HeightRequestProperty, new Binding("Height", source: commentGrid));
            commentsView.Footer = footerLayout;

            commentsView.ItemTemplate = CreateCommentTemplate();
            rootGrid.Children.Add(commentsView);

            // Reply bar
            var replyLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            var replyCard = new CommentCard { HorizontalOptions = LayoutOptions.StartAndExpand };
            replyCard.SetBinding(CommentCard.AuthorNameProperty, "ParentComment.PostedBy.DisplayName");
            replyCard.SetBinding(CommentCard.HasRepliesProperty, "ParentComment.HasReplies");
            replyCard.SetValue(CommentCard.IsReplyModeProperty, true);
            replyCard.SetBinding(VisualElement.IsVisibleProperty, "IsReplyOn");
            replyCard.SetBinding(CommentCard.ProfileImageProperty, "ParentComment.PostedBy.Image");
            replyCard.SetBinding(CommentCard.TextProperty, "ParentComment.Message");
            replyCard.SetBinding(CommentCard.TimePassedProperty, "ParentComment.PostedBefore");
            replyCard.SetBinding(CommentCard.ViewRepliesTextProperty, "ParentComment.ViewRepliesText");
            replyLayout.Children.Add(replyCard);

            var cancelReplyLabel = new Label
            {
                Margin = new Thickness(0, 0, 8, 0),
                FontSize = 20,
                Style = GetResource<Style>("IconStyle"),
                Text = "\uF00D",
                TextColor = GetResource<Color>("whiteColor")
            };
            cancelReplyLabel.SetBinding(VisualElement.IsVisibleProperty, "IsReplyOn");
            var cancelReplyTap = new TapGestureRecognizer();
            cancelReplyTap.SetBinding(TapGestureRecognizer.CommandProperty, "CancelReplyCommand");
            cancelReplyLabel.GestureRecognizers.Add(cancelReplyTap);
            replyLayout.Children.Add(cancelReplyLabel);
            commentGrid.Children.Add(replyLayout);

            // Comment input on iOS
            var keyboardView = new KeyboardView
            {
                Margin = new Thickness(0),
                Padding = new Thickness(8, 16, 8, 16),
                IsVisible = Device.RuntimePlatform == Device.iOS
            };
            Grid.SetRow(keyboardView, 1);
            keyboardView.SetValue(KeyboardView.ChallengeRowHeightProperty, 0d);
            keyboardView.SetValue(KeyboardView.TagsRowHeightProperty, 0d);

            var iosInputGrid = new Grid
            {
                BackgroundColor = GetResource<Color>("blackColor"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(40) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(24) }
                },
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            iosInputGrid.SetBinding(VisualElement.IsVisibleProperty, "CanComment");

            var iosAvatarLayout = new StackLayout
            {
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 40
            };
            var iosAvatarFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 20,
                HasShadow = false,
                HeightRequest = 40,
                IsClippedToBounds = true,
                WidthRequest = 40
            };
            var iosAvatarImage = new CachedImage { Aspect = Aspect.AspectFill };
            iosAvatarImage.SetBinding(CachedImage.SourceProperty, "UserImage");
            iosAvatarFrame.Content = iosAvatarImage;
            iosAvatarLayout.Children.Add(iosAvatarFrame);
            iosInputGrid.Children.Add(iosAvatarLayout);

            var iosEditorFrame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = GetResource<Color>("neutral10Color"),
                CornerRadius = 20,
                HasShadow = false,
                IsClippedToBounds = true
            };
            Grid.SetColumn(iosEditorFrame, 1);
            var iosEditor = new Editor
            {
                Margin = new Thickness(16, 0),
                AutoSize = EditorAutoSizeOption.TextChanges,
                BackgroundColor = Color.Transparent,
                CharacterSpacing = 0,
                Placeholder = "Say something...",
                PlaceholderColor = GetResource<Color>("neutral3Color"),
                TextColor = GetResource<Color>("neutral3Color"),
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            iosEditor.SetBinding(Editor.TextProperty, "NewComment");
            iosEditorFrame.Content = iosEditor;
            iosInputGrid.Children.Add(iosEditorFrame);

            var iosSendImage = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 20,
                Source = ImageSource.FromFile("right_icon.png"),
                WidthRequest = 20
            };
            Grid.SetColumn(iosSendImage, 2);
            var iosSendTap = new TapGestureRecognizer();
            iosSendTap.SetBinding(TapGestureRecognizer.CommandProperty, "SaveCommentCommand");
            iosSendImage.GestureRecognizers.Add(iosSendTap);
            iosInputGrid.Children.Add(iosSendImage);

            keyboardView.Children.Add(iosInputGrid);
            commentGrid.Children.Add(keyboardView);

            // Comment input on Android
            var androidInputGrid = new Grid
            {
                Margin = new Thickness(8, 8),
                BackgroundColor = GetResource<Color>("blackColor"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(40) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(24) }
                },
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(androidInputGrid, 1);
            androidInputGrid.SetBinding(VisualElement.IsVisibleProperty, "CanComment");
            androidInputGrid.IsVisible = Device.RuntimePlatform == Device.Android;

            var androidAvatarLayout = new StackLayout
            {
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40
            };
            var androidAvatarFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 20,
                HasShadow = false,
                HeightRequest = 40,
                IsClippedToBounds = true,
                WidthRequest = 40
            };
            var androidAvatarImage = new CachedImage { Aspect = Aspect.AspectFill };
            androidAvatarImage.SetBinding(CachedImage.SourceProperty, "UserImage");
            androidAvatarFrame.Content = androidAvatarImage;
            androidAvatarLayout.Children.Add(androidAvatarFrame);
            androidInputGrid.Children.Add(androidAvatarLayout);

            var androidEditorFrame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = GetResource<Color>("neutral10Color"),
                CornerRadius = 20,
                HasShadow = false,
                IsClippedToBounds = true
            };
            Grid.SetColumn(androidEditorFrame, 1);
            var androidEditor = new Editor
            {
                Margin = new Thickness(16, 0),
                AutoSize = EditorAutoSizeOption.TextChanges,
                BackgroundColor = Color.Transparent,
                CharacterSpacing = 0,
                Placeholder = "Say something...",
                PlaceholderColor = GetResource<Color>("neutral3Color"),
                TextColor = GetResource<Color>("neutral3Color"),
                VerticalOptions = LayoutOptions.Center
            };
            androidEditor.SetBinding(Editor.TextProperty, "NewComment");
            androidEditorFrame.Content = androidEditor;
            androidInputGrid.Children.Add(androidEditorFrame);

            var androidSendImage = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 20,
                Source = ImageSource.FromFile("right_icon.png"),
                WidthRequest = 20
            };
            Grid.SetColumn(androidSendImage, 2);
            var androidSendTap = new TapGestureRecognizer();
            androidSendTap.SetBinding(TapGestureRecognizer.CommandProperty, "SaveCommentCommand");
            androidSendImage.GestureRecognizers.Add(androidSendTap);
            androidInputGrid.Children.Add(androidSendImage);

            commentGrid.Children.Add(androidInputGrid);
            rootGrid.Children.Add(commentGrid);

            // Title bar with back button
            var titleGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(40) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var titleBackground = new LinearGradientBrush { EndPoint = new Point(0, 1) };
            titleBackground.GradientStops.Add(new GradientStop { Offset = 0f, Color = Color.FromHex("#66131313") });
            titleBackground.GradientStops.Add(new GradientStop { Offset = 1f, Color = Color.FromHex("#00232323") });
            titleGrid.Background = titleBackground;

            nonFullscreenLabel = new Label
            {
                Padding = new Thickness(16, 8, 0, 8),
                FontSize = 24,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = GetResource<Style>("IconStyle"),
                Text = "\uF053",
                TextColor = GetResource<Color>("neutral1Color"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            var goBackTap = new TapGestureRecognizer();
            goBackTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoBackCommand");
            nonFullscreenLabel.GestureRecognizers.Add(goBackTap);
            titleGrid.Children.Add(nonFullscreenLabel);
            rootGrid.Children.Add(titleGrid);

            SetValue(BaseContentPage.PageContentProperty, rootGrid);
        }

        /// <summary>
        /// Looks in the page's converter dictionary first, then in the application resources, where
        /// an absent key throws and a wrong type fails the cast.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }

            return (T)Application.Current.Resources[key];
        }
    }
}
