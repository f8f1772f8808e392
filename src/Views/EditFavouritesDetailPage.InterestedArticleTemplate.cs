/*
 * Builds in code the item view for an interested article: a padded view with its own name scope
 * and white Normal versus transparent Selected backgrounds, wrapping a bordered two-row grid. Row
 * 0 stacks alternative header pieces whose visibility follows the item's IsVisibleImage and
 * IsNotVisibleImage flags, and row 1 holds the bold title. Coloured markers get their colour from
 * data triggers keyed on ArticleTypeName. Styles and colours are resolved from page resources
 * first, then application resources.
 */
using System.Runtime.CompilerServices;
using RENVIREL.Models;
using RENVIREL.ViewModels;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Platform;

namespace RENVIREL.Views;

public partial class EditFavouritesDetailPage : ContentPage
{
	private View LoadIntrestedArticleTemplate()
	{
		var view = new ContentView
		{
			Padding = new Thickness(10, 0, 10, 1)
		};

		// A fresh scope per view lets the TitleLabel name registered below resolve inside this
		// instance without clashing with other copies of the template.
		var scope = new NameScope();
		NameScope.SetNameScope(view, scope);

		// Each state overrides only the background colour, so a selected item shows whatever lies
		// behind it instead of white.
		var commonStates = new VisualStateGroup { Name = "CommonStates" };
		var normal = new VisualState { Name = "Normal" };
		normal.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.White });
		commonStates.States.Add(normal);
		var selected = new VisualState { Name = "Selected" };
		selected.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent });
		commonStates.States.Add(selected);
		VisualStateManager.GetVisualStateGroups(view).Add(commonStates);

		var grid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)
			}
		};

		// The marker, the image grid and both type labels all sit in row 0 and overlap; the bound
		// visibility flags decide which of them appear.
		var topMarker = new BoxView
		{
			Margin = new Thickness(10, 0, 0, 10),
			HeightRequest = 4,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.Start
		};
		Grid.SetRow(topMarker, 0);
		topMarker.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(IntrestedArticle.IsNotVisibleImage)));
		AddArticleTypeTriggers(topMarker);
		grid.Children.Add(topMarker);

		var imageGrid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto)
			}
		};
		Grid.SetRow(imageGrid, 0);

		var image = new Image
		{
			Margin = new Thickness(10),
			VerticalOptions = LayoutOptions.Start
		};
		Grid.SetRow(image, 0);
		image.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(IntrestedArticle.IsVisibleImage)));
		image.SetBinding(Image.SourceProperty, new Binding(nameof(IntrestedArticle.IntrestedImage)));
		imageGrid.Children.Add(image);

		// End alignment inside the shared image row lays this thin bar over the bottom edge of the
		// picture, not below it.
		var imageMarker = new BoxView
		{
			Margin = new Thickness(10),
			HeightRequest = 3,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.End
		};
		Grid.SetRow(imageMarker, 0);
		imageMarker.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(IntrestedArticle.IsVisibleImage)));
		AddArticleTypeTriggers(imageMarker);
		imageGrid.Children.Add(imageMarker);

		grid.Children.Add(imageGrid);

		// If the style key is missing or holds something other than a Style, the cast yields null
		// and the label keeps its default look.
		var imageTypeLabel = new Label
		{
			Margin = new Thickness(10, 0, 0, 10),
			Style = FindTemplateResource("ArticleLandingLabel3") as Style
		};
		Grid.SetRow(imageTypeLabel, 0);
		imageTypeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(IntrestedArticle.IsVisibleImage)));
		imageTypeLabel.SetBinding(Label.TextProperty, new Binding(nameof(IntrestedArticle.ArticleTypeName)));
		grid.Children.Add(imageTypeLabel);

		var typeLabel = new Label
		{
			Margin = new Thickness(0, 0, 0, 0),
			Style = FindTemplateResource("ArticleLandingLabel3") as Style
		};
		Grid.SetRow(typeLabel, 0);
		typeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(IntrestedArticle.IsNotVisibleImage)));
		typeLabel.SetBinding(Label.TextProperty, new Binding(nameof(IntrestedArticle.ArticleTypeName)));
		grid.Children.Add(typeLabel);

		// The StyleId and the registration below make this label findable by the name TitleLabel
		// within the view's own scope.
		var titleLabel = new Label
		{
			StyleId = "TitleLabel",
			Margin = new Thickness(10, 0, 10, 10),
			FontAttributes = FontAttributes.Bold,
			FontFamily = "FreightText-Pro-Bold",
			FontSize = 28,
			TextColor = FindTemplateResource("RENVIRELDarkGrey") as Color,
			VerticalOptions = LayoutOptions.FillAndExpand
		};
		((INameScope)scope).RegisterName("TitleLabel", titleLabel);
		Grid.SetRow(titleLabel, 1);
		titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(IntrestedArticle.IntrestedTittle)));
		grid.Children.Add(titleLabel);

		view.Content = new Border { Content = grid };
		return view;
	}

	/// <summary>
	/// An ArticleTypeName outside these six values matches no trigger, so the marker keeps its
	/// default colour.
	/// </summary>
	private void AddArticleTypeTriggers(BoxView marker)
	{
		marker.Triggers.Add(CreateArticleTypeTrigger("News", "RENVIRELBlue"));
		marker.Triggers.Add(CreateArticleTypeTrigger("Case Study", "RENVIRELOrange"));
		marker.Triggers.Add(CreateArticleTypeTrigger("Guide", "RENVIRELPink"));
		marker.Triggers.Add(CreateArticleTypeTrigger("Journals", "RENVIRELGreen"));
		marker.Triggers.Add(CreateArticleTypeTrigger("Video", "RENVIRELLightGreen"));
		marker.Triggers.Add(CreateArticleTypeTrigger("FAQ", "RENVIRELPurple"));
	}

	private DataTrigger CreateArticleTypeTrigger(string articleTypeName, string colorKey)
	{
		var trigger = new DataTrigger(typeof(BoxView))
		{
			Binding = new Binding("ArticleTypeName"),
			Value = articleTypeName
		};
		// The colour is looked up once, when the trigger is built; a missing key leaves the
		// setter's value null.
		trigger.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = FindTemplateResource(colorKey) });
		return trigger;
	}

	/// <summary>
	/// Page resources shadow application resources that use the same key; null is returned when
	/// neither has it or no application exists.
	/// </summary>
	private object FindTemplateResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}
}
