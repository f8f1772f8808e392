using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace RENVIREL.Views;

public partial class MainNavMenuPage : ContentView
{
	private sealed partial class ev
	{
		internal object LoadDataTemplate()
		{
			var grid = new Grid
			{
				Padding = new Thickness(0.0),
				ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto)),
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			// Each template instance gets its own name scope, so every row can register the same
			// button name without clashing with the others.
			var nameScope = new NameScope();
			NameScope.SetNameScope(grid, nameScope);

			var button = new Button
			{
				StyleId = "MembershiplistMenuItem",
				Margin = new Thickness(6.0, -15.0, 0.0, 0.0),
				BackgroundColor = Colors.Transparent,
				FontFamily = "FreightSans-Pro-Medium",
				FontSize = 13.0,
				HorizontalOptions = LayoutOptions.Start,
				LineBreakMode = LineBreakMode.WordWrap
			};
			((INameScope)nameScope).RegisterName("MembershiplistMenuItem", button);

			button.Clicked += root.MenuItem_Clicked;
			// Text follows the bound item's Value property, so it updates with the row's data
			// context.
			button.SetBinding(Button.TextProperty, new Binding(nameof(global::RENVIREL.DataModels.MenuItems.Value)));
			button.SetValue(Button.TextColorProperty, FindStaticResource("RENVIRELBlue"));
			button.VerticalOptions = LayoutOptions.Center;

			grid.Children.Add(button);
			return grid;
		}

		private object FindStaticResource(string key)
		{
			// The first match in parentValues wins; application resources are checked only when
			// none of them holds the key.
			foreach (var value in parentValues)
			{
				if (value is VisualElement element && element.Resources.TryGetValue(key, out var elementResource))
					return elementResource;
				if (value is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryResource))
					return dictionaryResource;
			}

			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appResource))
				return appResource;

			// A missing key throws rather than leaving the colour unset.
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
