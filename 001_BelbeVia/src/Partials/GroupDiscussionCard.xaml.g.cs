using BelbeVia.Converters;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace BelbeVia.Partials
{
    public partial class GroupDiscussionCard : ContentView
    {
        private void InitializeComponent()
        {
            var inverter = new NegateBooleanConverter();
            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("inverter", inverter);
            Resources = resources;

            object StaticResource(string key) =>
                Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

            var darkBlue = (Color)StaticResource("darkBlue");
            var whiteColor = (Color)StaticResource("whiteColor");
            var overlayColor = new Color(0.07058823853731155, 0.07058823853731155, 0.07058823853731155, 0.7490196228027344);

            control = this;

            var rootLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0
            };
            var viewCommentsTap = new TapGestureRecognizer();
            viewCommentsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewCommentsCommand", source: this));
            viewCommentsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("DiscussionId", source: this));
            rootLayout.GestureRecognizers.Add(viewCommentsTap);

            var card = new Frame
            {
                Padding = new Thickness(16),
                BackgroundColor = darkBlue,
                CornerRadius = 8,
                HasShadow = false,
                IsClippedToBounds = true
            };

            var cardContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Header: avatar, author name, likes
            var header = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = 32 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 32 }
                }
            };

            var authorImage = new CachedImage { Aspect = Aspect.AspectFill };
            authorImage.SetBinding(CachedImage.SourceProperty, new Binding("AuthorImage", source: this));
            var avatarFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 16,
                HasShadow = false,
                HeightRequest = 32,
                IsClippedToBounds = true,
                WidthRequest = 32,
                Content = authorImage
            };
            var avatarLayout = new StackLayout();
            avatarLayout.Children.Add(avatarFrame);
            header.Children.Add(avatarLayout);

            var authorName = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)StaticResource("AssistiveTextLabelStyle"),
                TextColor = whiteColor,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(authorName, 1);
            authorName.SetBinding(Label.TextProperty, new Binding("AuthorName", source: this));
            header.Children.Add(authorName);

            var likesLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(likesLayout, 2);

            var likeIcon = new Label
            {
                Margin = new Thickness(-2),
                Padding = new Thickness(2),
                FontSize = 24,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)StaticResource("IconStyle"),
                Text = "\uF004",
                TextColor = whiteColor,
                WidthRequest = 32
            };
            var likeTap = new TapGestureRecognizer();
            likeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("LikeCommand", source: this));
            likeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("DiscussionId", source: this));
            likeIcon.GestureRecognizers.Add(likeTap);
            likesLayout.Children.Add(likeIcon);

            var likesCount = new Label
            {
                FontSize = 10,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)StaticResource("AssistiveTextLabelStyle"),
                TextColor = whiteColor,
                WidthRequest = 32
            };
            likesCount.SetBinding(Label.TextProperty, new Binding("LikesCount", source: this));
            likesLayout.Children.Add(likesCount);

            header.Children.Add(likesLayout);
            cardContent.Children.Add(header);

            // Discussion text
            textLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                Style = (Style)StaticResource("StoryTextLabelStyle"),
                TextColor = whiteColor,
                TextType = TextType.Html
            };
            textLabel.SetBinding(IsVisibleProperty, new Binding("HasText", source: this));
            textLabel.SetBinding(Label.TextProperty, new Binding("Text", source: this));
            var fullViewTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsFullView", source: this),
                Value = "True"
            };
            fullViewTrigger.Setters.Add(new Setter { Property = Label.MaxLinesProperty, Value = -1 });
            fullViewTrigger.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap });
            textLabel.Triggers.Add(fullViewTrigger);
            cardContent.Children.Add(textLabel);

            var dateLabel = new Label
            {
                Margin = new Thickness(0, 8, 0, 0),
                Style = (Style)StaticResource("BadgeTextLabelStyle")
            };
            dateLabel.SetBinding(Label.TextProperty, new Binding("FormatedDateTime", source: this));
            cardContent.Children.Add(dateLabel);

            // Photo gallery
            var galleryGrid = new Grid
            {
                BackgroundColor = darkBlue
            };
            galleryGrid.SetBinding(IsVisibleProperty, new Binding("HasPhotoGallery", source: this));

            gallery = new CarouselView
            {
                Margin = new Thickness(0, 12, 0, 0),
                BackgroundColor = darkBlue,
                HeightRequest = 200,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };
            gallery.CurrentItemChanged += gallery_CurrentItemChanged;
            gallery.SetBinding(ItemsView.ItemsSourceProperty, new Binding("PhotoGallery", source: this));
            gallery.Loop = false;
            gallery.PeekAreaInsets = new Thickness(0);
            gallery.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
            {
                SnapPointsAlignment = SnapPointsAlignment.Center,
                SnapPointsType = SnapPointsType.MandatorySingle
            };
            var galleryItemTemplate = CreateGalleryImageTemplate();
            gallery.ItemTemplate = galleryItemTemplate;
            galleryGrid.Children.Add(gallery);

            var positionLayout = new StackLayout
            {
                Margin = new Thickness(0, 18, 12, 0),
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            var positionFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 10,
                HasShadow = false,
                HeightRequest = 20,
                IsClippedToBounds = true
            };
            var positionBackground = new StackLayout
            {
                Padding = new Thickness(7, 2),
                BackgroundColor = overlayColor,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            var positionLabel = new Label
            {
                Margin = new Thickness(0, 2, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)StaticResource("BadgeTextLabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var positionText = new FormattedString();
            imageCurrentPosition = new Span { Text = "1" };
            positionText.Spans.Add(imageCurrentPosition);
            positionText.Spans.Add(new Span { Text = "/" });
            var totalImageCount = new Span();
            totalImageCount.SetBinding(Span.TextProperty, new Binding("TotalImageCount", source: this));
            positionText.Spans.Add(totalImageCount);
            positionLabel.FormattedText = positionText;
            positionBackground.Children.Add(positionLabel);
            positionFrame.Content = positionBackground;
            positionLayout.Children.Add(positionFrame);
            galleryGrid.Children.Add(positionLayout);

            var indicatorLayout = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 8),
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End
            };
            var indicatorFrame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = overlayColor,
                CornerRadius = 6,
                HasShadow = false,
                HeightRequest = 12,
                IsClippedToBounds = true
            };
            var indicatorItems = new StackLayout
            {
                Margin = new Thickness(4, 2),
                Orientation = StackOrientation.Horizontal,
                Spacing = 4,
                VerticalOptions = LayoutOptions.Center
            };
            indicatorItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("PhotoGallery", source: this));
            var indicatorTemplate = CreateIndicatorTemplate();
            BindableLayout.SetItemTemplate(indicatorItems, indicatorTemplate);
            indicatorFrame.Content = indicatorItems;
            indicatorLayout.Children.Add(indicatorFrame);
            galleryGrid.Children.Add(indicatorLayout);

            cardContent.Children.Add(galleryGrid);

            // Footer: comments and options
            var footer = new StackLayout
            {
                Margin = new Thickness(0, 12, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            footer.SetBinding(IsVisibleProperty, new Binding("IsFullView", converter: inverter, source: this));

            var commentsIcon = new Label
            {
                Style = (Style)StaticResource("IconStyle"),
                Text = "\uF086",
                TextColor = whiteColor
            };
            footer.Children.Add(commentsIcon);

            var noComments = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)StaticResource("AuthorNameLabelStyle"),
                Text = "0 comments"
            };
            noComments.SetBinding(IsVisibleProperty, new Binding("HasComments", converter: inverter, source: this));
            footer.Children.Add(noComments);

            var viewComments = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)StaticResource("AuthorNameLabelStyle")
            };
            viewComments.SetBinding(IsVisibleProperty, new Binding("HasComments", source: this));
            var commentsText = new FormattedString();
            commentsText.Spans.Add(new Span { Text = "View " });
            var commentsNumber = new Span();
            commentsNumber.SetBinding(Span.TextProperty, new Binding("CommentsNumber", source: this));
            commentsText.Spans.Add(commentsNumber);
            commentsText.Spans.Add(new Span { Text = " comments" });
            viewComments.FormattedText = commentsText;
            footer.Children.Add(viewComments);

            var optionsIcon = new Label
            {
                Padding = new Thickness(8, 2, 8, 8),
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)StaticResource("IconStyle"),
                Text = "\uF141",
                TextColor = whiteColor
            };
            var optionsTap = new TapGestureRecognizer();
            optionsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OptionsCommand", source: this));
            optionsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("DiscussionId", source: this));
            optionsIcon.GestureRecognizers.Add(optionsTap);
            footer.Children.Add(optionsIcon);

            cardContent.Children.Add(footer);

            card.Content = cardContent;
            rootLayout.Children.Add(card);

            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("control", this);
            if (StyleId == null)
            {
                StyleId = "control";
            }
            nameScope.RegisterName("textLabel", textLabel);
            if (textLabel.StyleId == null)
            {
                textLabel.StyleId = "textLabel";
            }
            nameScope.RegisterName("gallery", gallery);
            if (gallery.StyleId == null)
            {
                gallery.StyleId = "gallery";
            }
            nameScope.RegisterName("imageCurrentPosition", imageCurrentPosition);
            if (imageCurrentPosition.StyleId == null)
            {
                imageCurrentPosition.StyleId = "imageCurrentPosition";
            }

            Content = rootLayout;
        }
    }
}
