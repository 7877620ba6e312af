/*
 * Builds a data template in which each comment item is shown as a vertical stack: its message, its
 * posted-before text, its view-replies text, and a nested layout whose visibility follows the
 * item's ShowReplies value.
 */
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscussionDetails : BaseContentPage
    {
		private static DataTemplate CreateCommentTemplate()
		{
			// The factory lambda runs once for each displayed item, so each comment gets its own
			// controls.
			return new DataTemplate(() =>
			{
				var messageLabel = new Label();
				// Paths are only property names, so they resolve against each item's binding
				// context.
				messageLabel.SetBinding(Label.TextProperty, nameof(Comment.Message), BindingMode.TwoWay);

				var postedBeforeLabel = new Label();
				postedBeforeLabel.SetBinding(Label.TextProperty, nameof(Comment.PostedBefore));

				var viewRepliesLabel = new Label();
				viewRepliesLabel.SetBinding(Label.TextProperty, nameof(Comment.ViewRepliesText));

				var repliesLayout = new StackLayout();
				repliesLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(Comment.ShowReplies), BindingMode.TwoWay);

				return new StackLayout
				{
					Children =
					{
						messageLabel,
						postedBeforeLabel,
						viewRepliesLabel,
						repliesLayout
					}
				};
			});
		}
	}
}
