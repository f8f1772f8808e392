/*
 * Builds the cell template for the journal page's interested-article list, turning each item into
 * a card laid out from the item's own bound flags. The item's IsVisibleImage and IsNotVisibleImage
 * properties switch between two layouts. The image layout shows a picture, a coloured strip along
 * its bottom and an indented type label. The text layout shows a coloured strip at the top and an
 * unindented type label. Both layouts share row 0 of the card grid and rely on the two flags being
 * opposite, while the bold title sits in row 1. Strip colours are picked from application
 * resources by the item's ArticleTypeName.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace RENVIREL.Views;

public partial class JournalDetailPage : ContentPage
{
	/// <summary>
	/// Each call returns a new template whose lambda runs once per created cell, so every resource
	/// lookup and cast below happens then; a missing key or a resource of the wrong type fails when
	/// a cell is built, not when this method is called.
	/// </summary>
	internal static DataTemplate CreateInterestedArticleTemplate()
	{
		return new DataTemplate(() =>
		{
			var typeBar = new BoxView
			{
				Margin = new Thickness(10, 0, 0, 10),
				HeightRequest = 4,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				Triggers =
				{
					new DataTrigger(typeof(BoxView))
					{
						// Each trigger compares the bound ArticleTypeName to its Value by exact
						// string match. For example, "Case Study" selects RENVIRELOrange, while
						// "case study" or any type not listed matches no trigger, and the strip
						// keeps BoxView's default colour.
						Binding = new Binding("ArticleTypeName"),
						Value = "News",
						Setters =
						{
							new Setter { Property = BoxView.ColorProperty, Value = Application.Current.Resources["RENVIRELBlue"] }
						}
					},
					new DataTrigger(typeof(BoxView))
					{
						Binding = new Binding("ArticleTypeName"),
						Value = "Case Study",
						Setters =
						{
							new Setter { Property = BoxView.ColorProperty, Value = Application.Current.Resources["RENVIRELOrange"] }
						}
					},
					new DataTrigger(typeof(BoxView))
					{
						Binding = new Binding("ArticleTypeName"),
						Value = "Guide",
						Setters =
						{
							new Setter { Property = BoxView.ColorProperty, Value = Application.Current.Resources["RENVIRELPink"] }
						}
					},
					new DataTrigger(typeof(BoxView))
					{
						Binding = new Binding("ArticleTypeName"),
						Value = "Journals",
						Setters =
						{
							new Setter { Property = BoxView.ColorProperty, Value = Application.Current.Resources["RENVIRELGreen"] }
						}
					},
					new DataTrigger(typeof(BoxView))
					{
						Binding = new Binding("ArticleTypeName"),
						Value = "Video",
						Setters =
						{
							new Setter { Property = BoxView.ColorProperty, Value = Application.Current.Resources["RENVIRELLightGreen"] }
						}
					},
					new DataTrigger(typeof(BoxView))
					{
						Binding = new Binding("ArticleTypeName"),
						Value = "FAQ",
						Setters =
						{
							new Setter { Property = BoxView.ColorProperty, Value = Application.Current.Resources["RENVIRELPurple"] }
						}
					}
				}
			};
			// The top strip is shown only in the text layout; the image layout uses imageBar
			// instead.
			typeBar.SetBinding(VisualElement.IsVisibleProperty, "IsNotVisibleImage");

			var image = new Image
			{
				Margin = new Thickness(10),
				VerticalOptions = LayoutOptions.Start
			};
			image.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleImage");
			// IntrestedImage feeds the picture, which is visible only while IsVisibleImage is
			// true.
			image.SetBinding(Image.SourceProperty, "IntrestedImage");

			// This is the same type-to-colour table as typeBar, so a colour change must be made in
			// both copies to keep the two layouts consistent.
			var imageBar = new BoxView
			{
				Margin = new Thickness(10),
				HeightRequest = 3,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End,
				Triggers =
				{
					new DataTrigger(typeof(BoxView))
					{
						Binding = new Binding("ArticleTypeName"),
						Value = "News",
						Setters =
						{
							new Setter { Property = BoxView.ColorProperty, Value = Application.Current.Resources["RENVIRELBlue"] }
						}
					},
					new DataTrigger(typeof(BoxView))
					{
						Binding = new Binding("ArticleTypeName"),
						Value = "Case Study",
						Setters =
						{
							new Setter { Property = BoxView.ColorProperty, Value = Application.Current.Resources["RENVIRELOrange"] }
						}
					},
					new DataTrigger(typeof(BoxView))
					{
						Binding = new Binding("ArticleTypeName"),
						Value = "Guide",
						Setters =
						{
							new Setter { Property = BoxView.ColorProperty, Value = Application.Current.Resources["RENVIRELPink"] }
						}
					},
					new DataTrigger(typeof(BoxView))
					{
						Binding = new Binding("ArticleTypeName"),
						Value = "Journals",
						Setters =
						{
							new Setter { Property = BoxView.ColorProperty, Value = Application.Current.Resources["RENVIRELGreen"] }
						}
					},
					new DataTrigger(typeof(BoxView))
					{
						Binding = new Binding("ArticleTypeName"),
						Value = "Video",
						Setters =
						{
							new Setter { Property = BoxView.ColorProperty, Value = Application.Current.Resources["RENVIRELLightGreen"] }
						}
					},
					new DataTrigger(typeof(BoxView))
					{
						Binding = new Binding("ArticleTypeName"),
						Value = "FAQ",
						Setters =
						{
							new Setter { Property = BoxView.ColorProperty, Value = Application.Current.Resources["RENVIRELPurple"] }
						}
					}
				}
			};
			imageBar.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleImage");

			// With a single Auto row, imageBar (aligned End) overlaps the bottom edge of the
			// picture rather than stacking below it. This grid has no visibility binding of its
			// own and depends on its children's bindings.
			var imageGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition(GridLength.Auto)
				},
				Children =
				{
					image,
					imageBar
				}
			};

			var imageTypeLabel = new Label
			{
				Margin = new Thickness(10, 0, 0, 10),
				Style = (Style)Application.Current.Resources["ArticleLandingLabel3"]
			};
			// The indented type label is visible only in the image layout.
			imageTypeLabel.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleImage");
			imageTypeLabel.SetBinding(Label.TextProperty, "ArticleTypeName");

			// This is the text-layout counterpart of imageTypeLabel, with no margin; its opposite
			// visibility flag keeps only one type label on screen in row 0.
			var typeLabel = new Label
			{
				Margin = new Thickness(0, 0, 0, 0),
				Style = (Style)Application.Current.Resources["ArticleLandingLabel3"]
			};
			typeLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNotVisibleImage");
			typeLabel.SetBinding(Label.TextProperty, "ArticleTypeName");

			var titleLabel = new Label
			{
				StyleId = "TitleLabel",
				Margin = new Thickness(10, 0, 10, 10),
				FontAttributes = FontAttributes.Bold,
				FontFamily = "FreightText-Pro-Bold",
				FontSize = 28,
				TextColor = (Color)Application.Current.Resources["RENVIRELDarkGrey"],
				VerticalOptions = LayoutOptions.FillAndExpand,
			};
			titleLabel.SetBinding(Label.TextProperty, "IntrestedTittle");
			// Placing the title in row 1 puts it below whichever row-0 layout is visible; every
			// other child of the card grid stays in the default row 0.
			Grid.SetRow(titleLabel, 1);

			var cell = new ContentView
			{
				Padding = new Thickness(10, 0, 10, 1),
				Content = new Border
				{
					Content = new Grid
					{
						RowDefinitions =
						{
							new RowDefinition(GridLength.Auto),
							new RowDefinition(GridLength.Auto)
						},
						Children =
						{
							typeBar,
							imageGrid,
							imageTypeLabel,
							typeLabel,
							titleLabel
						}
					}
				}
			};

			// The Normal state paints the card white, while Selected sets a transparent
			// background, so a selected item shows whatever lies behind the cell instead of white.
			VisualStateManager.SetVisualStateGroups(cell, new VisualStateGroupList
			{
				new VisualStateGroup
				{
					Name = "CommonStates",
					States =
					{
						new VisualState
						{
							Name = "Normal",
							Setters =
							{
								new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.White }
							}
						},
						new VisualState
						{
							Name = "Selected",
							Setters =
							{
								new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent }
							}
						}
					}
				}
			});

			// The ContentView is the template's root, so the visual states above attach to the
			// element created for each item.
			return cell;
		});
	}
}
