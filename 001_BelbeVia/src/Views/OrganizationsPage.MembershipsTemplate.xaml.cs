/*
 * Builds, in code, the visual tree for one membership row: a dark, tappable row whose grid holds a
 * name label and a check box, followed by a faint divider line. The label's text colour and the
 * check box both follow the bound item's IsSelected value, and the check box writes changes back
 * to it. Every colour comes from FindResource, which looks in the elements of parentValues before
 * the application resources and throws when a key is missing. Each call to LoadDataTemplate
 * returns a new tree, so rows share only the event handlers on root.
 */
namespace BelbeVia.Views
{
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Shapes;

	public partial class OrganizationsPage : BaseContentPage
	{
		private sealed partial class MembershipsTemplate
		{
			internal sealed partial class MembershipItemTemplate
			{
				internal object LoadDataTemplate()
				{
					StackLayout itemLayout = new StackLayout();
					// Gives each generated row its own name scope, separate from the page's and
					// from other rows.
					NameScope.SetNameScope(itemLayout, new NameScope());

					StackLayout rowLayout = new StackLayout();
					rowLayout.BackgroundColor = (Color)FindResource("blackColor");
					rowLayout.HeightRequest = 40.0;
					rowLayout.Orientation = StackOrientation.Vertical;
					TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
					// Tapping anywhere in the row, not only on the label, raises
					// root.slMembershipsItem_Tapped; every row uses the same handler.
					tapGestureRecognizer.Tapped += root.slMembershipsItem_Tapped;
					rowLayout.GestureRecognizers.Add(tapGestureRecognizer);

					Grid grid = new Grid();
					grid.Padding = new Thickness(1.0);
					// Column 0 takes whatever width is left after the fixed 40-unit check-box
					// column. For example, a 360-wide row minus 1 unit of padding on each side
					// leaves 358, so the name gets 318.
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40.0) });

					StackLayout nameLayout = new StackLayout();
					Grid.SetColumn(nameLayout, 0);
					nameLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
					nameLayout.VerticalOptions = LayoutOptions.CenterAndExpand;

					Label label = new Label();
					label.HorizontalOptions = LayoutOptions.Start;
					label.SetBinding(Label.TextProperty, new Binding("Name"));
					label.TextColor = (Color)FindResource("whiteColor");
					label.VerticalOptions = LayoutOptions.FillAndExpand;

					// The two triggers swap the label colour between accentColor12 and whiteColor
					// as IsSelected changes; if neither value matches, the TextColor set above
					// stays in effect.
					DataTrigger selectedTrigger = new DataTrigger(typeof(Label));
					selectedTrigger.Binding = new Binding("IsSelected");
					selectedTrigger.Value = "True";
					selectedTrigger.Setters.Add(new Setter
					{
						Property = Label.TextColorProperty,
						Value = FindResource("accentColor12")
					});
					label.Triggers.Add(selectedTrigger);

					DataTrigger unselectedTrigger = new DataTrigger(typeof(Label));
					unselectedTrigger.Binding = new Binding("IsSelected");
					unselectedTrigger.Value = "False";
					unselectedTrigger.Setters.Add(new Setter
					{
						Property = Label.TextColorProperty,
						Value = FindResource("whiteColor")
					});
					label.Triggers.Add(unselectedTrigger);

					nameLayout.Children.Add(label);
					grid.Children.Add(nameLayout);

					StackLayout checkLayout = new StackLayout();
					Grid.SetColumn(checkLayout, 1);
					checkLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
					checkLayout.VerticalOptions = LayoutOptions.CenterAndExpand;

					Plugin.InputKit.Shared.Controls.CheckBox checkBox = new Plugin.InputKit.Shared.Controls.CheckBox();
					checkBox.BackgroundColor = (Color)FindResource("blackColor");
					checkBox.CheckChanged += root.cb_CheckChanged;
					checkBox.HorizontalOptions = LayoutOptions.CenterAndExpand;
					checkBox.IconColor = (Color)FindResource("accentColor12");
					// With TwoWay binding, toggling the box writes IsSelected back to the item,
					// which also flips the label triggers; CheckChanged then calls
					// root.cb_CheckChanged.
					checkBox.SetBinding(Plugin.InputKit.Shared.Controls.CheckBox.IsCheckedProperty, new Binding("IsSelected", BindingMode.TwoWay));
					checkBox.Type = Plugin.InputKit.Shared.Controls.CheckBox.CheckType.Check;
					checkBox.Color = (Color)FindResource("blackColor");

					checkLayout.Children.Add(checkBox);
					grid.Children.Add(checkLayout);
					rowLayout.Children.Add(grid);
					itemLayout.Children.Add(rowLayout);

					// The divider is drawn at Y 0 from X 0 to X 1000 at 30% opacity.
					Line line = new Line();
					line.Opacity = 0.3;
					line.Stroke = new SolidColorBrush((Color)FindResource("whiteColor"));
					line.X1 = 0.0;
					line.X2 = 1000.0;
					line.Y1 = 0.0;
					line.Y2 = 0.0;
					itemLayout.Children.Add(line);

					return itemLayout;
				}

				/// <summary>
				/// Returns the first match for key: it walks parentValues in order and checks only
				/// VisualElement entries that have a Resources dictionary, then falls back to the
				/// application resources. Callers cast most results to Color, so those keys must
				/// hold Color values.
				/// </summary>
				private object FindResource(string key)
				{
					if (parentValues != null)
					{
						foreach (object parent in parentValues)
						{
							if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
							{
								return value;
							}
						}
					}
					// When Application.Current is null or lacks the key, the lookup ends in
					// KeyNotFoundException instead of returning null.
					if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object applicationValue))
					{
						return applicationValue;
					}
					throw new KeyNotFoundException("StaticResource not found for key " + key);
				}
			}
		}
	}
}
