/*
 * A view that lets a hosting page supply, through bindable properties, a details object, seven
 * commands and four validatable text values, and that gives the comment editor input focus when
 * its surrounding frame is tapped. Its markup is loaded in the constructor, and the tap handler
 * depends on that markup having been loaded.
 */
using BelbeVia.Controls;
using BelbeVia.Models.Ui;
using BelbeVia.Validation;
using System;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrganizationContact : ContentView
    {
        #region Get Set

        /// <summary>
        /// Each property reads and writes through GetValue and SetValue on its matching bindable
        /// property, so XAML bindings and code share one stored value and change notifications are
        /// raised; the getter's cast throws only if a value of another type was stored.
        /// </summary>
        public OrganizationDetails Model
        {
            get => (OrganizationDetails)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public ICommand OpenSocialCommand
        {
            get => (ICommand)GetValue(OpenSocialCommandProperty);
            set => SetValue(OpenSocialCommandProperty, value);
        }

        public ICommand OpenWebsiteCommand
        {
            get => (ICommand)GetValue(OpenWebsiteCommandProperty);
            set => SetValue(OpenWebsiteCommandProperty, value);
        }

        public ICommand CallPhoneNumberCommand
        {
            get => (ICommand)GetValue(CallPhoneNumberCommandProperty);
            set => SetValue(CallPhoneNumberCommandProperty, value);
        }

        public ICommand SendEmailCommand
        {
            get => (ICommand)GetValue(SendEmailCommandProperty);
            set => SetValue(SendEmailCommandProperty, value);
        }

        public ICommand CheckDataCommand
        {
            get => (ICommand)GetValue(CheckDataCommandProperty);
            set => SetValue(CheckDataCommandProperty, value);
        }

        public ICommand SendMessageCommand
        {
            get => (ICommand)GetValue(SendMessageCommandProperty);
            set => SetValue(SendMessageCommandProperty, value);
        }

        public Validatable<string> FirstName
        {
            get => (Validatable<string>)GetValue(FirstNameProperty);
            set => SetValue(FirstNameProperty, value);
        }

        public Validatable<string> LastName
        {
            get => (Validatable<string>)GetValue(LastNameProperty);
            set => SetValue(LastNameProperty, value);
        }

        public Validatable<string> Email
        {
            get => (Validatable<string>)GetValue(EmailProperty);
            set => SetValue(EmailProperty, value);
        }

        public Validatable<string> Comment
        {
            get => (Validatable<string>)GetValue(CommentProperty);
            set => SetValue(CommentProperty, value);
        }

        /// <summary>
        /// Forwarding focus from the frame means a tap anywhere in the frame, not only on the
        /// editor itself, starts comment input.
        /// </summary>
        private void CommentFrame_Tapped(object sender, EventArgs e)
        {
            commentEditor.Focus();
        }

        public ICommand LikeCommand
        {
            get => (ICommand)GetValue(LikeCommandProperty);
            set => SetValue(LikeCommandProperty, value);
        }

        #endregion

        /// <summary>
        /// InitializeComponent builds the element tree and assigns named elements such as
        /// commentEditor, so it must run before CommentFrame_Tapped can be raised.
        /// </summary>
        public OrganizationContact()
        {
            InitializeComponent();
        }
    }
}
