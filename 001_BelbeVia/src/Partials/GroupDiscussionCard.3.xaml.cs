using System;
using System.IO;
using System.Windows.Input;
using BelbeVia.Common;
using BelbeVia.Controls;
using BelbeVia.Interfaces;
using BelbeVia.Models;
using BelbeVia.Models.Ui;
using BelbeVia.Partials;
using BelbeVia.Services.Interfaces;
using BelbeVia.ViewModels;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupDiscussionCard : ContentView
    {
        /// <summary>
        /// The flag tells handlers whether the raised event is an edit.
        /// </summary>
        public delegate void HandlingGlobalEvent(bool isEditEvent);
        public event HandlingGlobalEvent OnEditEvent;

        public static readonly BindableProperty ValidationsProperty = BindableProperty.Create(
            propertyName: nameof(Validations),
            returnType: typeof(CmmValidation),
            declaringType: typeof(GroupDiscussionCard),
            propertyChanged: OnValidationPropertyChanged);

        public CmmValidation Validations
        {
            get => (CmmValidation)GetValue(ValidationsProperty);
            set => SetValue(ValidationsProperty, value);
        }

        public static readonly BindableProperty SetVideoUriProperty = BindableProperty.Create(
            propertyName: nameof(SetVideoUri),
            returnType: typeof(Uri),
            declaringType: typeof(GroupDiscussionCard),
            propertyChanged: OnVideoPropertyChanged);

        public Uri SetVideoUri
        {
            get => (Uri)GetValue(SetVideoUriProperty);
            set
            {
                SetValue(SetVideoUriProperty, value);
                // Bindings and styles write through SetValue directly and skip this setter, so
                // OnVideoChanged is raised only when SetVideoUri is assigned in code.
                // OnVideoPropertyChanged runs in both cases.
                OnVideoChanged?.Invoke(this, value);
            }
        }

        public delegate void VideoUpdate(GroupDiscussionCard view, Uri video);
        public event VideoUpdate OnVideoChanged;

        public static readonly BindableProperty StudentImageUrlProperty = BindableProperty.Create(
            propertyName: nameof(StudentImageUrl),
            returnType: typeof(string),
            declaringType: typeof(GroupDiscussionCard),
            propertyChanged: OnPropertyChanged);

        public string StudentImageUrl
        {
            get => (string)GetValue(StudentImageUrlProperty);
            set => SetValue(StudentImageUrlProperty, value);
        }

        public static readonly BindableProperty VideoSizeTextProperty = BindableProperty.Create(
          propertyName: nameof(VideoSizeText),
          returnType: typeof(string),
          declaringType: typeof(GroupDiscussionCard),
          propertyChanged: OnPropertyChanged);

        public string VideoSizeText
        {
            get => (string)GetValue(VideoSizeTextProperty);
            set
            {
                SetValue(VideoSizeTextProperty, value);
                // Like OnVideoChanged above, the width is recomputed here only on assignment from
                // code. A bound VideoSizeText reaches only OnPropertyChanged.
                ConfigureVideoWidth();
            }
        }

        public static readonly BindableProperty VideoWidthProperty = BindableProperty.Create(
          propertyName: nameof(VideoWidth),
          returnType: typeof(double?),
          declaringType: typeof(GroupDiscussionCard),
          propertyChanged: OnPropertyChanged);

        public double? VideoWidth
        {
            get => (double?)GetValue(VideoWidthProperty);
            set => SetValue(VideoWidthProperty, value);
        }

        #region =====    REACTION    =====
        public static readonly BindableProperty ReactionResponseProperty = BindableProperty.Create(
            propertyName: nameof(ReactionResponse),
            returnType: typeof(ReactionResponse),
            declaringType: typeof(GroupDiscussionCard),
            propertyChanged: OnPropertyChanged);

        public ReactionResponse ReactionResponse
        {
            get => (ReactionResponse)GetValue(ReactionResponseProperty);
            set => SetValue(ReactionResponseProperty, value);
        }

        /// <summary>
        /// The binding is TwoWay by default, so a reaction the student picks on the card flows back
        /// to the bound source without an explicit Mode.
        /// </summary>
        public static readonly BindableProperty StudentReactionProperty = BindableProperty.Create(
            propertyName: nameof(StudentReaction),
            returnType: typeof(ReactionType),
            declaringType: typeof(GroupDiscussionCard),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnPropertyChanged);

        public ReactionType StudentReaction
        {
            get => (ReactionType)GetValue(StudentReactionProperty);
            set => SetValue(StudentReactionProperty, value);
        }

        /// <summary>
        /// The property name is taken from ReactCommand, and bindings and XAML use that name, not
        /// the field's.
        /// </summary>
        public static readonly BindableProperty ReactRequestProperty = BindableProperty.Create(
            propertyName: nameof(ReactCommand),
            returnType: typeof(ICommand),
            declaringType: typeof(GroupDiscussionCard),
            propertyChanged: OnPropertyChanged);

        public ICommand ReactCommand
        {
            get => (ICommand)GetValue(ReactRequestProperty);
            set => SetValue(ReactRequestProperty, value);
        }
        #endregion

        #region =====    COMMENT    =====
        public static readonly BindableProperty LoadCommentsProperty = BindableProperty.Create(
            propertyName: nameof(LoadComments),
            returnType: typeof(ICommand),
            declaringType: typeof(GroupDiscussionCard),
            propertyChanged: OnPropertyChanged);

        public ICommand LoadComments
        {
            get => (ICommand)GetValue(LoadCommentsProperty);
            set => SetValue(LoadCommentsProperty, value);
        }

        public static readonly BindableProperty ShowCommentsProperty = BindableProperty.Create(
            propertyName: nameof(ShowComments),
            returnType: typeof(ICommand),
            declaringType: typeof(GroupDiscussionCard),
            propertyChanged: OnPropertyChanged);

        public ICommand ShowComments
        {
            get => (ICommand)GetValue(ShowCommentsProperty);
            set => SetValue(ShowCommentsProperty, value);
        }
        #endregion

        #region =====    INDICATOR    =====
        private DataTemplate CreateIndicatorTemplate()
        {
            // The factory runs once per indicator item, so every dot gets its own BoxView, trigger
            // and frame instead of sharing one instance.
            return new DataTemplate(() =>
            {
                var dot = new BoxView
                {
                    BackgroundColor = (Color)GetStaticResource("neutral5Color"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                // The trigger reads IsSelected from each dot's binding context. While it matches,
                // the fill becomes "accentColor1", and the neutral colour returns when it stops
                // matching.
                var selectedTrigger = new DataTrigger(typeof(BoxView))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = GetStaticResource("accentColor1")
                });
                dot.Triggers.Add(selectedTrigger);

                // A corner radius of 4 on an 8 by 8 frame gives a full circle. Clipping to bounds
                // cuts the square BoxView to that circle, and the transparent background keeps the
                // corners from showing.
                var frame = new Frame
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 4f,
                    HasShadow = false,
                    HeightRequest = 8,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    IsClippedToBounds = true,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 8,
                    Content = dot
                };

                // The outer layout holds every dot at 8 by 8, so the CenterAndExpand frame inside
                // cannot grow the indicator's spacing.
                return new StackLayout
                {
                    HeightRequest = 8,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 8,
                    Children = { frame }
                };
            });
        }

        private object GetStaticResource(string key)
        {
            // The card's own resources are checked before the application's, so a key defined here
            // overrides the app-wide value. If neither has the key, null comes back.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
        #endregion
    }
}
