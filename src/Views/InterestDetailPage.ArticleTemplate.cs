/*
 * Builds in code the scrolling article layout for the interest detail page. Its stack holds an
 * image, title, date, author, subtitle, video length, description, a favourite button, the HTML
 * body, an embedded video, a share button, a second favourite button and a grid of related
 * articles. Most controls bind to properties of the current binding context item. Commands and a
 * few headings instead bind through the nearest ancestor context of type InterestDetailVM.
 * Scrolling, body navigation and related-article selection are routed to the page's
 * ScrollView_Scrolled, OnWebViewNavigating and OnSelectionChanged handlers.
 */
using System;
using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels;
using RENVIREL.Models;
using RENVIREL.Utility;
using CommunityToolkit.Maui.Behaviors;
using RENVIREL.Data;
using System.ComponentModel;

namespace RENVIREL.Views;

public partial class InterestDetailPage : ContentPage
{
	public Action ScrollEvent;
    /// <summary>
    /// Looks up an application-level resource by key and returns null when there is no current
    /// application or the key is absent. Callers cast the result with as, so a missing key or a
    /// non-Color value yields a null color rather than an exception.
    /// </summary>
    private static object GetResource(string key)
    {
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        return null;
    }

    /// <summary>
    /// Creates a binding whose source is the binding context of the nearest ancestor whose context
    /// is an InterestDetailVM. This lets controls that sit in an item-level context still reach the
    /// page view model's commands and text.
    /// </summary>
    private static Binding ViewModelBinding(string path)
    {
        return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(InterestDetailVM)));
    }

    /// <summary>
    /// Returns a new bordered, tappable favourite button each call. A view can have only one
    /// parent, so each placement needs its own instance.
    /// </summary>
    private Frame CreateFavouriteFrame()
    {
        var frame = new Frame
        {
            Margin = new Thickness(20, 15, 20, 15),
            Padding = new Thickness(10),
            BackgroundColor = Colors.Transparent,
            BorderColor = GetResource("RENVIRELBlue") as Color,
            CornerRadius = 0,
            VerticalOptions = LayoutOptions.Start
        };

        var tap = new TapGestureRecognizer();
        // The command comes from the view model, while the parameter "." is the frame's own
        // binding context. The command therefore receives the article item being favourited.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, ViewModelBinding("ButtonCommand"));
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        frame.GestureRecognizers.Add(tap);

        var grid = new Grid { HorizontalOptions = LayoutOptions.Center };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var starImage = new Image
        {
            Margin = new Thickness(0, 0, 5, 0),
            BackgroundColor = Colors.Transparent,
            HeightRequest = 15,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 15
        };
        Grid.SetColumn(starImage, 0);
        // IfStar and SelectionFavourites resolve against the item context, not the view model, so
        // the star image and the text follow the article's state.
        starImage.SetBinding(Image.SourceProperty, "IfStar");
        grid.Children.Add(starImage);

        var favouriteLabel = new Label
        {
            FontFamily = "FreightSans-Pro-Semibold",
            FontSize = 16,
            HorizontalOptions = LayoutOptions.Start,
            TextColor = GetResource("RENVIRELBlue") as Color,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(favouriteLabel, 1);
        favouriteLabel.SetBinding(Label.TextProperty, "SelectionFavourites");
        grid.Children.Add(favouriteLabel);

        frame.Content = grid;
        return frame;
    }

    /// <summary>
    /// Creates a new ContentView on every call and subscribes the page handlers on each new
    /// control. The result is typed object but is always that ContentView.
    /// </summary>
    private object LoadArticleTemplate()
    {
        var content = new ContentView();
        var scrollView = new ScrollView();
        // The handler is attached to this new ScrollView instance, so every call to this method
        // adds one more subscription, each on its own view.
        scrollView.Scrolled += ScrollView_Scrolled;
        var stack = new VerticalStackLayout();

        var articleImage = new Image { HorizontalOptions = LayoutOptions.Start };
        articleImage.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleImage");
        articleImage.SetBinding(Image.SourceProperty, "Image");
        stack.Children.Add(articleImage);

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
        stack.Children.Add(titleLabel);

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
        dateLabel.SetBinding(Label.TextProperty, "FormattedPublishedDate");
        stack.Children.Add(dateLabel);

        var authorLabel = new Label
        {
            Margin = new Thickness(15, 0, 0, 0),
            FontFamily = "FreightText-Pro-Book",
            FontSize = 14,
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Start
        };
        authorLabel.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleAuthorName");
        authorLabel.SetBinding(Label.TextProperty, "AuthorName");
        stack.Children.Add(authorLabel);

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
        stack.Children.Add(subtitleLabel);

        var lengthLabel = new Label
        {
            Margin = new Thickness(15),
            FontFamily = "FreightSans-Pro-Medium",
            FontSize = 15,
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Start
        };
        // StringFormat prefixes the value. For example, a YouTubeVideoLength of "4:32" displays as
        // "Length: 4:32".
        lengthLabel.SetBinding(Label.TextProperty, new Binding("YouTubeVideoLength", stringFormat: "Length: {0}"));
        // Hides the label when the length is an empty string, which would otherwise show a bare
        // "Length: ".
        var emptyLengthTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding("YouTubeVideoLength"),
            Value = ""
        };
        emptyLengthTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        lengthLabel.Triggers.Add(emptyLengthTrigger);
        // A separate trigger is needed for null because a DataTrigger matches only the one value
        // it holds, and "" and null are different values.
        var missingLengthTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding("YouTubeVideoLength"),
            Value = null
        };
        missingLengthTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        lengthLabel.Triggers.Add(missingLengthTrigger);
        stack.Children.Add(lengthLabel);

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
        stack.Children.Add(descriptionLabel);

        stack.Children.Add(CreateFavouriteFrame());

        var bodyWebView = new WebView
        {
            Margin = new Thickness(0),
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        // The body's height is set from the bound WebViewHeight property rather than measured from
        // the HTML content.
        bodyWebView.SetBinding(VisualElement.HeightRequestProperty, "WebViewHeight");
        bodyWebView.Navigating += OnWebViewNavigating;
        var bodySource = new HtmlWebViewSource();
        // The HTML string is bound on the HtmlWebViewSource object, not on the WebView. Changes to
        // Body therefore reload the body through this source.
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
        // The embedded video has a fixed height of 250 and is shown only while IsVisibleVideo is
        // true.
        webViewVideo.SetBinding(WebView.SourceProperty, "Video");
        stack.Children.Add(webViewVideo);

        var shareFrame = new Frame
        {
            Margin = new Thickness(20, 5, 20, 5),
            Padding = new Thickness(10),
            BackgroundColor = Colors.Transparent,
            BorderColor = GetResource("RENVIRELBlue") as Color,
            CornerRadius = 0,
            VerticalOptions = LayoutOptions.Start
        };
        var shareTap = new TapGestureRecognizer();
        // No CommandParameter is set, so ShareCommand is executed with a null parameter.
        shareTap.SetBinding(TapGestureRecognizer.CommandProperty, ViewModelBinding("ShareCommand"));
        shareFrame.GestureRecognizers.Add(shareTap);
        var shareLabel = new Label
        {
            FontFamily = "FreightSans-Pro-Semibold",
            FontSize = 16,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = GetResource("RENVIRELBlue") as Color
        };
        // The share button's text comes from the view model, not from the article item.
        shareLabel.SetBinding(Label.TextProperty, ViewModelBinding("ShareArticle"));
        shareFrame.Content = shareLabel;
        stack.Children.Add(shareFrame);

        // This second favourite button binds to the same command and item as the first. It is
        // placed after the share button.
        var lowerFavouriteFrame = CreateFavouriteFrame();
        Grid.SetRow(lowerFavouriteFrame, 1);
        stack.Children.Add(lowerFavouriteFrame);

        var interestLabel = new Label
        {
            Margin = new Thickness(0, 20, 0, 0),
            Padding = new Thickness(20),
            FontAttributes = FontAttributes.Bold,
            FontSize = 18,
            TextColor = GetResource("RENVIRELBlue") as Color,
            VerticalOptions = LayoutOptions.Start
        };
        // The related-articles heading text comes from the view model's InterestArticle.
        interestLabel.SetBinding(Label.TextProperty, ViewModelBinding("InterestArticle"));
        stack.Children.Add(interestLabel);

        var collectionFooter = new CollectionView
        {
            Margin = new Thickness(10),
            BackgroundColor = GetResource("RENVIRELWhite") as Color,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            SelectionMode = SelectionMode.Single,
            VerticalOptions = LayoutOptions.FillAndExpand,
            ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                HorizontalItemSpacing = 10,
                VerticalItemSpacing = 10
            },
            ItemTemplate = new DataTemplate(LoadArticleItemView)
        };
        // IntrestedArticle is resolved on the item context, not through ViewModelBinding; the
        // property name is used as spelled.
        collectionFooter.SetBinding(ItemsView.ItemsSourceProperty, "IntrestedArticle");
        // With Single selection mode, choosing a related article raises OnSelectionChanged with
        // the new selection.
        collectionFooter.SelectionChanged += OnSelectionChanged;
        stack.Children.Add(collectionFooter);

        // The stack goes inside the ScrollView, which goes inside the returned ContentView.
        // ScrollView_Scrolled therefore sees the offset of the whole article.
        scrollView.Content = stack;
        content.Content = scrollView;
        return content;
    }

}
