/*
 * Builds in code the article view used for each ArticleDetailPage carousel item. A DataTemplate
 * lays out the image, title, date, author, subtitle, video length, description, body WebView,
 * video WebView and a footer. The footer has share, favourite and related articles. Article fields
 * bind to the item's own context, while page texts and commands bind through ViewModelBinding to
 * the nearest ArticleDetailVM. Scroll, link and selection events from inner controls are raised
 * again through the public events, with the inner control as sender.
 */
using RENVIREL.Models;
using RENVIREL.ViewModels;
using Microsoft.Maui.Controls.Internals;

namespace RENVIREL.Views;

/// <summary>
/// The article view shown for each item of ArticleDetailPage's carousel. Its binding context is the
/// article; the page's commands and texts are reached through ArticleDetailVM. The body's link taps,
/// the scrolling and the related-article selection are handed on to the page through the events.
/// </summary>
public partial class MainContentBodyArticle : ContentView
{
	/// <summary>
	/// The page subscribes to these three events. Each one passes on the inner control's sender and
	/// arguments unchanged.
	/// </summary>
	public event EventHandler<WebNavigatingEventArgs> Navigating;
	public event EventHandler<ScrolledEventArgs> Scrolled;
	public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

	public MainContentBodyArticle()
	{
		// The template is built and turned into content once for each instance. Its lambda creates
		// a new set of controls each time it runs.
		Content = (View)CreateArticleTemplate().CreateContent();
	}

	/// <summary>
	/// The sender is the inner ScrollView, not this view.
	/// </summary>
	private void ScrollView_Scrolled(object sender, ScrolledEventArgs e) => Scrolled?.Invoke(sender, e);

	private void OnWebViewNavigating(object sender, WebNavigatingEventArgs e) => Navigating?.Invoke(sender, e);

	private void OnSelectionChanged(object sender, SelectionChangedEventArgs e) => SelectionChanged?.Invoke(sender, e);

	private DataTemplate CreateArticleTemplate()
	{
		return new DataTemplate(() =>
		{
			var articleImage = new Image { HorizontalOptions = LayoutOptions.Start };
			// The image is shown only while the article's IsVisibleImage is true.
			articleImage.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleImage");
			articleImage.SetBinding(Image.SourceProperty, "Image");

			var titleLabel = new Label
			{
				Margin = new Thickness(15),
				Padding = new Thickness(1),
				FontAttributes = FontAttributes.Bold,
				FontFamily = "FreightText-Pro-Bold",
				FontSize = 28,
				TextColor = Colors.Black,
				VerticalOptions = LayoutOptions.Start
			};
			titleLabel.SetBinding(Label.TextProperty, "Title");

			var dateLabel = new Label
			{
				Margin = new Thickness(15, 0, 0, 0),
				Padding = new Thickness(2),
				FontAttributes = FontAttributes.Bold,
				FontFamily = "FreightText-Pro-Book",
				FontSize = 15,
				TextColor = Colors.Black,
				VerticalOptions = LayoutOptions.Start
			};
			dateLabel.SetBinding(Label.TextProperty, new Binding("FormattedPublishedDate", BindingMode.OneWay));
			// The date label is hidden while FormattedPublishedDate is an empty string.
			HideWhen(dateLabel, "FormattedPublishedDate", "");

			var authorLabel = new Label
			{
				Margin = new Thickness(15, 0, 0, 0),
				FontFamily = "FreightText-Pro-Book",
				FontSize = 14,
				TextColor = Colors.Black,
				VerticalOptions = LayoutOptions.Start
			};
			// IsVisibleAuthorName sets the author label's visibility, and the trigger added below
			// also hides it when AuthorName is empty.
			authorLabel.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleAuthorName");
			authorLabel.SetBinding(Label.TextProperty, "AuthorName");
			HideWhen(authorLabel, "AuthorName", "");

			var subtitleLabel = new Label
			{
				Margin = new Thickness(15),
				FontAttributes = FontAttributes.Bold,
				FontFamily = "FreightSans-Pro-Medium",
				FontSize = 16,
				TextColor = Colors.Black,
				VerticalOptions = LayoutOptions.Start
			};
			subtitleLabel.SetBinding(Label.TextProperty, "Subtitle");
			HideWhen(subtitleLabel, "Subtitle", "");

			var videoLengthLabel = new Label
			{
				Margin = new Thickness(10),
				FontFamily = "FreightSans-Pro-Medium",
				FontSize = 15,
				TextColor = Colors.Black,
				VerticalOptions = LayoutOptions.Start
			};
			// StringFormat adds a prefix. For example, a length of "4:32" shows as "Length: 4:32".
			videoLengthLabel.SetBinding(Label.TextProperty, new Binding("YouTubeVideoLength", stringFormat: "Length: {0}"));
			HideWhen(videoLengthLabel, "YouTubeVideoLength", "");
			// Two triggers are used, one for an empty string and one for null, and either one
			// hides the label.
			HideWhen(videoLengthLabel, "YouTubeVideoLength", null);

			var descriptionLabel = new Label
			{
				Margin = new Thickness(15),
				FontAttributes = FontAttributes.Bold,
				FontFamily = "FreightText-Pro-Bold",
				FontSize = 28,
				TextColor = Colors.Black,
				VerticalOptions = LayoutOptions.Start
			};
			descriptionLabel.SetBinding(Label.TextProperty, "Description");
			HideWhen(descriptionLabel, "Description", "");

			var bodySource = new HtmlWebViewSource();
			// The article's HTML body is bound through an HtmlWebViewSource instead of a URL.
			bodySource.SetBinding(HtmlWebViewSource.HtmlProperty, "Body");
			var bodyWebView = new WebView
			{
				Margin = new Thickness(0),
				VerticalOptions = LayoutOptions.FillAndExpand,
				Source = bodySource
			};
			// The body's height comes from the article's WebViewHeight, not from the WebView's own
			// content.
			bodyWebView.SetBinding(VisualElement.HeightRequestProperty, "WebViewHeight");
			// Link taps inside the body reach the page through Navigating, where they can be
			// handled or cancelled.
			bodyWebView.Navigating += OnWebViewNavigating;

			var videoWebView = new WebView
			{
				StyleId = "webViewVideo",
				Margin = new Thickness(20, 0, 20, 20),
				HeightRequest = 250,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			videoWebView.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleVideo");
			// Video is bound straight to Source, and IsVisibleVideo decides whether the view
			// shows.
			videoWebView.SetBinding(WebView.SourceProperty, "Video");

			var shareLabel = new Label
			{
				FontFamily = "FreightSans-Pro-Semibold",
				FontSize = 16,
				HorizontalOptions = LayoutOptions.Center
			};
			// Share text and command belong to ArticleDetailVM, not to the article.
			shareLabel.SetBinding(Label.TextProperty, ViewModelBinding("ShareArticle"));
			shareLabel.SetDynamicResource(Label.TextColorProperty, "RENVIRELBlue");

			var shareTap = new TapGestureRecognizer();
			shareTap.SetBinding(TapGestureRecognizer.CommandProperty, ViewModelBinding("ShareCommand"));

			var shareFrame = new Frame
			{
				Margin = new Thickness(20, 5, 20, 5),
				Padding = new Thickness(10),
				BackgroundColor = Colors.Transparent,
				CornerRadius = 0,
				VerticalOptions = LayoutOptions.Start,
				Content = shareLabel
			};
			// The border colour comes from a dynamic resource, so it follows any change to
			// RENVIRELBlue.
			shareFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "RENVIRELBlue");
			shareFrame.GestureRecognizers.Add(shareTap);

			// CreateFavouriteFrame is called again for the top of the article, because each call
			// makes new controls and a view can have only one parent.
			var footerFavouriteFrame = CreateFavouriteFrame();
			Grid.SetRow(footerFavouriteFrame, 1);

			var interestLabel = new Label
			{
				Margin = new Thickness(0, 20, 0, 0),
				Padding = new Thickness(20),
				FontAttributes = FontAttributes.Bold,
				FontSize = 18,
				VerticalOptions = LayoutOptions.Start
			};
			// Grid rows are share in 0 (the default), favourite in 1, this label in 2 and the
			// related list in 3. Only row 3 takes the leftover space.
			Grid.SetRow(interestLabel, 2);
			interestLabel.SetBinding(Label.TextProperty, ViewModelBinding("InterestArticle"));
			interestLabel.SetDynamicResource(Label.TextColorProperty, "RENVIRELBlue");

			var collectionFooter = new CollectionView
			{
				StyleId = "CollectionFooter",
				Margin = new Thickness(10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				SelectionMode = SelectionMode.Single,
				ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
				{
					HorizontalItemSpacing = 10,
					VerticalItemSpacing = 10
				},
				ItemTemplate = JournalDetailPage.CreateInterestedArticleTemplate()
			};
			Grid.SetRow(collectionFooter, 3);
			collectionFooter.SetDynamicResource(VisualElement.BackgroundColorProperty, "RENVIRELWhite");
			// Related articles come from the article's IntrestedArticle, and their cells use
			// JournalDetailPage's template.
			collectionFooter.SetBinding(ItemsView.ItemsSourceProperty, "IntrestedArticle");
			// A selected related article is raised through SelectionChanged so the page can open
			// it.
			collectionFooter.SelectionChanged += OnSelectionChanged;

			var footerGrid = new Grid
			{
				VerticalOptions = LayoutOptions.EndAndExpand,
				RowDefinitions =
				{
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Star)
				}
			};
			footerGrid.Children.Add(shareFrame);
			footerGrid.Children.Add(footerFavouriteFrame);
			footerGrid.Children.Add(interestLabel);
			footerGrid.Children.Add(collectionFooter);

			var articleStack = new VerticalStackLayout();
			articleStack.Children.Add(articleImage);
			articleStack.Children.Add(titleLabel);
			articleStack.Children.Add(dateLabel);
			articleStack.Children.Add(authorLabel);
			articleStack.Children.Add(subtitleLabel);
			articleStack.Children.Add(videoLengthLabel);
			articleStack.Children.Add(descriptionLabel);
			articleStack.Children.Add(CreateFavouriteFrame());
			articleStack.Children.Add(bodyWebView);
			articleStack.Children.Add(videoWebView);
			articleStack.Children.Add(footerGrid);

			var articleScrollView = new ScrollView
			{
				StyleId = "scrollView",
				Content = articleStack
			};
			articleScrollView.Scrolled += ScrollView_Scrolled;

			var articleView = new ContentView { Content = articleScrollView };
			// Each item gets its own name scope. The page can then find "scrollView",
			// "webViewVideo" and "CollectionFooter" inside any carousel item without clashes, and
			// these names match the StyleId values set above.
			var nameScope = new NameScope();
			NameScope.SetNameScope(articleView, nameScope);
			((INameScope)nameScope).RegisterName("scrollView", articleScrollView);
			((INameScope)nameScope).RegisterName("webViewVideo", videoWebView);
			((INameScope)nameScope).RegisterName("CollectionFooter", collectionFooter);

			return articleView;
		});
	}

	/// <summary>
	/// Builds the favourite button: a star and a text side by side, whose tap runs
	/// ArticleDetailVM's ButtonCommand.
	/// </summary>
	private static Frame CreateFavouriteFrame()
	{
		var starImage = new Image
		{
			Margin = new Thickness(0, 0, 5, 0),
			BackgroundColor = Colors.Transparent,
			HeightRequest = 15,
			WidthRequest = 15,
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetColumn(starImage, 0);
		// The star image and the text come from the article's IfStar and SelectionFavourites.
		starImage.SetBinding(Image.SourceProperty, "IfStar");

		var favouriteLabel = new Label
		{
			FontFamily = "FreightSans-Pro-Semibold",
			FontSize = 16,
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetColumn(favouriteLabel, 1);
		favouriteLabel.SetBinding(Label.TextProperty, "SelectionFavourites");
		favouriteLabel.SetDynamicResource(Label.TextColorProperty, "RENVIRELBlue");

		var favouriteGrid = new Grid
		{
			HorizontalOptions = LayoutOptions.Center,
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Auto)
			}
		};
		favouriteGrid.Children.Add(starImage);
		favouriteGrid.Children.Add(favouriteLabel);

		var favouriteTap = new TapGestureRecognizer();
		favouriteTap.SetBinding(TapGestureRecognizer.CommandProperty, ViewModelBinding("ButtonCommand"));
		// The "." path passes the article itself as the command parameter, so the view model knows
		// which article was tapped.
		favouriteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

		var favouriteFrame = new Frame
		{
			Margin = new Thickness(20, 15, 20, 15),
			Padding = new Thickness(10),
			BackgroundColor = Colors.Transparent,
			BorderColor = Color.FromArgb("#17365D"),
			CornerRadius = 0,
			VerticalOptions = LayoutOptions.Start,
			Content = favouriteGrid
		};
		favouriteFrame.GestureRecognizers.Add(favouriteTap);
		return favouriteFrame;
	}

	private static Binding ViewModelBinding(string path)
	{
		// Walks up the element tree to the first ancestor whose BindingContext is an
		// ArticleDetailVM, and binds the path on that object.
		return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ArticleDetailVM)));
	}

	private static void HideWhen(Label label, string path, object value)
	{
		// The trigger hides the label while the bound value equals the given value, and visibility
		// returns once the value changes.
		var trigger = new DataTrigger(typeof(Label))
		{
			Binding = new Binding(path),
			Value = value
		};
		trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
		label.Triggers.Add(trigger);
	}
}
