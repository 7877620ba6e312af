/*
 * Adds a two-way bindable ScrollEnabled flag, true by default, to Editor; each change of the flag
 * raises ToggleScroll with the editor as sender.
 */
using System;
using Xamarin.Forms;

namespace BelbeVia.Controls
{
	public class CmEditor:Editor
	{
		public static BindableProperty ScrollEnabledProperty = BindableProperty.Create(
			nameof(ScrollEnabled), typeof(bool), typeof(CmEditor), true, BindingMode.TwoWay, propertyChanged: OnScrollEnabledPropertyChanged);

		public bool ScrollEnabled
		{
			get { return (bool)GetValue(ScrollEnabledProperty); }
			set { SetValue(ScrollEnabledProperty, value); }
		}
		public EventHandler ToggleScroll;
		private static void OnScrollEnabledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if(bindable is CmEditor editor)
			{
				// The arguments are null, so handlers must read the new state from ScrollEnabled.
				editor.ToggleScroll?.Invoke(bindable, null);
			}
		}
	}
}
