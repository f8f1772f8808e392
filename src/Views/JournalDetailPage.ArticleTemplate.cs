/*
 * Builds, in code, the view that shows one article item: image, title, date, author, subtitle,
 * video length, description, HTML body, embedded video, share and favourite buttons, and a grid of
 * related articles, all stacked inside a scroll view. Plain string bindings resolve against the
 * item set as the binding context. The share, favourite and related-article captions and commands
 * bind to the ancestor JournalDetailVM through CreateViewModelBinding. The returned view carries
 * its own name scope, so the scroll view, video view and footer collection can be found by name.
 */
using RENVIREL.ViewModels;
using Microsoft.Maui.Controls.Internals;

namespace RENVIREL.Views;

public partial class JournalDetailPage : ContentPage
{
    /// <summary>
    /// Each call builds a fresh, independent tree of controls; only the page's event handlers are
    /// shared between the trees it returns.
    /// </summary>
    private View CreateArticleTemplate()
    {
        var stack = new VerticalStackLayout();

        var articleImage = new Image { HorizontalOptions = LayoutOptions.Start };
        articleImage.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleImage");
        articleImage.SetBinding(Image.SourceProperty, "Image");
        stack.Children.Add(articleImage);

        var titleLabel = new Label
        {
            Margin = new Thickness(10),
            Padding = new Thickness(1),
            FontAttributes = FontAttributes.Bold,
            FontFamily = "FreightText-Pro-Bold",
            FontSize = 28,
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Start
        };
        titleLabel.SetBinding(Label.TextProperty, "Title");
        stack.Children.Add(titleLabel);

        var dateLabel = new Label
        {
            Margin = new Thickness(10, 0, 0, 0),
            Padding = new Thickness(2),
            FontAttributes = FontAttributes.Bold,
            FontFamily = "FreightText-Pro-Book",
            FontSize = 15,
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Start
        };
        dateLabel.SetBinding(Label.TextProperty, "FormattedPublishedDate");
        stack.Children.Add(dateLabel);

        var authorLabel = new Label
        {
            Margin = new Thickness(10, 0, 0, 0),
            FontFamily = "FreightText-Pro-Book",
            FontSize = 14,
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Start
        };
        authorLabel.SetBinding(Label.TextProperty, "AuthorName");
        // Hides the author line only while AuthorName equals the empty string; any other value
        // leaves it visible.
        authorLabel.Triggers.Add(CreateHideTrigger("AuthorName", ""));
        stack.Children.Add(authorLabel);

        var subtitleLabel = new Label
        {
            Margin = new Thickness(10),
            FontAttributes = FontAttributes.Bold,
            FontFamily = "FreightSans-Pro-Medium",
            FontSize = 16,
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Start
        };
        subtitleLabel.SetBinding(Label.TextProperty, "Subtitle");
        subtitleLabel.Triggers.Add(CreateHideTrigger("Subtitle", ""));
        stack.Children.Add(subtitleLabel);

        var videoLengthLabel = new Label
        {
            Margin = new Thickness(10),
            FontFamily = "FreightSans-Pro-Medium",
            FontSize = 15,
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Start
        };
        // The string format wraps the bound value, so a value of "3:45" is shown as "Length:
        // 3:45".
        videoLengthLabel.SetBinding(Label.TextProperty, new Binding("YouTubeVideoLength", stringFormat: "Length: {0}"));
        videoLengthLabel.Triggers.Add(CreateHideTrigger("YouTubeVideoLength", ""));
        // A second trigger for null means the label is hidden for both an empty and a missing
        // length, rather than showing a bare "Length:" caption.
        videoLengthLabel.Triggers.Add(CreateHideTrigger("YouTubeVideoLength", null));
        stack.Children.Add(videoLengthLabel);

        var descriptionLabel = new Label
        {
            Margin = new Thickness(10),
            FontAttributes = FontAttributes.Bold,
            FontFamily = "FreightText-Pro-Bold",
            FontSize = 28,
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Start
        };
        descriptionLabel.SetBinding(Label.TextProperty, "Description");
        stack.Children.Add(descriptionLabel);

        // The favourite button appears here and again after the share button. Each copy comes from
        // a separate CreateFavouriteFrame call because one view instance can have only one parent.
        stack.Children.Add(CreateFavouriteFrame());

        var bodyWebView = new WebView
        {
            Margin = new Thickness(0),
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        // The body's height is taken from the item's WebViewHeight rather than measured from the
        // HTML, so the visible height is whatever that value holds.
        bodyWebView.SetBinding(VisualElement.HeightRequestProperty, "WebViewHeight");
        bodyWebView.Navigating += OnWebViewNavigating;
        var bodySource = new HtmlWebViewSource();
        // Binding the HTML source itself means a change to Body on the item swaps the page content
        // without replacing the WebView.
        bodySource.SetBinding(HtmlWebViewSource.HtmlProperty, "Body");
        bodyWebView.Source = bodySource;
        stack.Children.Add(bodyWebView);

        var webViewVideo = new WebView
        {
            Margin = new Thickness(20, 0, 20, 20),
            HeightRequest = 250,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        webViewVideo.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleVideo");
        webViewVideo.SetBinding(WebView.SourceProperty, "Video");
        stack.Children.Add(webViewVideo);

        var shareFrame = new Frame
        {
            Margin = new Thickness(20, 5, 20, 5),
            Padding = new Thickness(10),
            BackgroundColor = Colors.Transparent,
            BorderColor = FindColorResource("RENVIRELBlue"),
            CornerRadius = 0,
            VerticalOptions = LayoutOptions.Start
        };
        var shareTap = new TapGestureRecognizer();
        // The command and the caption below come from the JournalDetailVM found among the
        // ancestors, not from the article item.
        shareTap.SetBinding(TapGestureRecognizer.CommandProperty, CreateViewModelBinding("ShareCommand"));
        shareFrame.GestureRecognizers.Add(shareTap);
        var shareLabel = new Label
        {
            FontFamily = "FreightSans-Pro-Semibold",
            FontSize = 16,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = FindColorResource("RENVIRELBlue")
        };
        shareLabel.SetBinding(Label.TextProperty, CreateViewModelBinding("ShareArticle"));
        shareFrame.Content = shareLabel;
        stack.Children.Add(shareFrame);

        var bottomFavouriteFrame = CreateFavouriteFrame();
        Grid.SetRow(bottomFavouriteFrame, 1);
        stack.Children.Add(bottomFavouriteFrame);

        var interestLabel = new Label
        {
            Margin = new Thickness(0, 20, 0, 0),
            Padding = new Thickness(20),
            FontAttributes = FontAttributes.Bold,
            FontSize = 18,
            TextColor = FindColorResource("RENVIRELBlue"),
            VerticalOptions = LayoutOptions.Start
        };
        interestLabel.SetBinding(Label.TextProperty, CreateViewModelBinding("InterestArticle"));
        stack.Children.Add(interestLabel);

        var collectionFooter = new CollectionView
        {
            Margin = new Thickness(10),
            BackgroundColor = FindColorResource("RENVIRELWhite"),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            SelectionMode = SelectionMode.Single,
            VerticalOptions = LayoutOptions.FillAndExpand,
            ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                HorizontalItemSpacing = 10,
                VerticalItemSpacing = 10
            },
            ItemTemplate = CreateInterestedArticleTemplate()
        };
        // The related-article list is read from the item's IntrestedArticle; picking one raises
        // OnSelectionChanged on the page.
        collectionFooter.SetBinding(ItemsView.ItemsSourceProperty, "IntrestedArticle");
        collectionFooter.SelectionChanged += OnSelectionChanged;
        stack.Children.Add(collectionFooter);

        var scrollView = new ScrollView { Content = stack };
        scrollView.Scrolled += ScrollView_Scrolled;

        var container = new ContentView { Content = scrollView };

        // Giving the container its own name scope keeps the three registered names local to this
        // view, so several views built by this method do not clash.
        var nameScope = new NameScope();
        NameScope.SetNameScope(container, nameScope);
        RegisterTemplateName(nameScope, "scrollView", scrollView);
        RegisterTemplateName(nameScope, "webViewVideo", webViewVideo);
        RegisterTemplateName(nameScope, "CollectionFooter", collectionFooter);

        return container;
    }

    private Frame CreateFavouriteFrame()
    {
        var frame = new Frame
        {
            Margin = new Thickness(20, 15, 20, 15),
            Padding = new Thickness(10),
            BackgroundColor = Colors.Transparent,
            BorderColor = FindColorResource("RENVIRELBlue"),
            CornerRadius = 0,
            VerticalOptions = LayoutOptions.Start
        };
        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandProperty, CreateViewModelBinding("ButtonCommand"));
        // "." passes the whole binding context, the article item, as the parameter, while the
        // command itself is resolved from the ancestor view model.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        frame.GestureRecognizers.Add(tap);

        var grid = new Grid
        {
            HorizontalOptions = LayoutOptions.Center,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var starImage = new Image
        {
            Margin = new Thickness(0, 0, 5, 0),
            BackgroundColor = Colors.Transparent,
            HeightRequest = 15,
            WidthRequest = 15,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center
        };
        starImage.SetBinding(Image.SourceProperty, "IfStar");
        // The star goes in column 0 and the text in column 1. Both columns are Auto width and the
        // grid is centered, so the pair sits centered inside the frame.
        grid.Add(starImage, 0);

        var favouriteLabel = new Label
        {
            FontFamily = "FreightSans-Pro-Semibold",
            FontSize = 16,
            HorizontalOptions = LayoutOptions.Start,
            TextColor = FindColorResource("RENVIRELBlue"),
            VerticalOptions = LayoutOptions.Center
        };
        favouriteLabel.SetBinding(Label.TextProperty, "SelectionFavourites");
        grid.Add(favouriteLabel, 1);

        frame.Content = grid;
        return frame;
    }

    /// <summary>
    /// Returns a Label trigger that sets IsVisible to false while the value at path equals value.
    /// When the bound value changes to anything else, the setter is undone and the label's own
    /// IsVisible applies again.
    /// </summary>
    private static DataTrigger CreateHideTrigger(string path, object value)
    {
        var trigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding(path),
            Value = value
        };
        trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        return trigger;
    }

    /// <summary>
    /// FindAncestorBindingContext walks up the visual tree to the first element whose
    /// BindingContext is a JournalDetailVM and uses that context as the source. This lets controls
    /// inside the per-item view reach page-level commands and texts.
    /// </summary>
    private static Binding CreateViewModelBinding(string path) =>
        new(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(JournalDetailVM)));

    /// <summary>
    /// Registers the element under the name so it can be looked up through the container's scope.
    /// StyleId is set to the same name only when it is null, so an existing StyleId is kept.
    /// </summary>
    private static void RegisterTemplateName(NameScope nameScope, string name, Element element)
    {
        ((INameScope)nameScope).RegisterName(name, element);
        if (element.StyleId == null)
        {
            element.StyleId = name;
        }
    }

    /// <summary>
    /// Looks in the page's Resources first, then in the application's. It returns null when neither
    /// holds the key or the value found is not a Color; for example, an absent "RENVIRELBlue"
    /// leaves the border color null.
    /// </summary>
    private Color FindColorResource(string key)
    {
        if (!Resources.TryGetValue(key, out var value))
        {
            // If Application.Current is null, value stays null from the failed page lookup above.
            Application.Current?.Resources.TryGetValue(key, out value);
        }
        return value as Color;
    }
}
