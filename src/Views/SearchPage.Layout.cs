/*
 * Builds the search page's visual tree in code, wrapping the results view that the page already
 * holds as Content in a blue search header and a scrolling body. BuildPage reads colors, fonts and
 * styles from the application resources, and binds every dynamic value and command to the page's
 * BindingContext by property name. Two bound flags switch the body: the topic list shows while
 * IsSearchNotPerformed is true, and the results plus a help-and-support link show while
 * IsSearchPerformed is true. BuildPage has to run after Content and SearchResultsList have been
 * set, because it moves the existing Content into the new layout.
 */
using System;
using System.Web;
using Microsoft.Maui.Controls;

using Microsoft.Maui.Layouts;
using RENVIREL.DataModels;
using RENVIREL.Models;
using RENVIREL.ViewModels;
using Microsoft.Maui.Controls.Compatibility;
using CollectionView = Microsoft.Maui.Controls.CollectionView;
using Grid = Microsoft.Maui.Controls.Grid;
using StackLayout = Microsoft.Maui.Controls.StackLayout;

#pragma warning disable CA1416 // Validate platform compatibility

namespace RENVIREL.Views;

/// <summary>
/// Searchpage xaml.cs file
/// </summary>
public partial class SearchPage : ContentPage
{
    /// <summary>
    /// Holds the search box; it is null until BuildPage runs, and its text is bound two-way to
    /// SearchText so typing updates the view model.
    /// </summary>
    private Entry SearchEntry;

    /// <summary>
    /// Holds the help caption above the support button; it is null until BuildPage runs.
    /// </summary>
    private Label HelpAndSupportLabel;

    /// <summary>
    /// Holds the support button, whose Clicked event goes to GotoGetHelpandSupport; it is null
    /// until BuildPage runs.
    /// </summary>
    private Button RENVIRELSupportButton;

    /// <summary>
    /// Builds the page in code around the results list that SearchPage.xaml loads; the nested Grid, StackLayout and CollectionView picks name
    /// the Microsoft.Maui.Controls types so they are not confused with the Compatibility and
    /// Toolkit ones in scope. Bindings resolve against the BindingContext set on this page.
    /// </summary>
    private void BuildPage()
    {
        // Keeps the current Content so it can be placed inside contentStack further down.
        var results = Content;
        // Clears Content first so the saved view is detached from the page before it gets a new
        // parent in contentStack.
        Content = null;
        // Each later lookup by key and cast expects this dictionary to hold that key with a value
        // of the cast type; a missing key or a value of another type makes the lookup or the cast
        // throw.
        var appResources = Application.Current.Resources;

        // Derives a divider style from HorizontalLineStyle that changes only the color to
        // RENVIRELBlue.
        var menuDividerStyle = new Style(typeof(BoxView))
        {
            BasedOn = (Style)appResources["HorizontalLineStyle"]
        };
        menuDividerStyle.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = appResources["RENVIRELBlue"] });
        // Replaces the page's resource dictionary outright, so it ends up holding only
        // MenuDividerStyle.
        Resources = new ResourceDictionary();
        Resources.Add("MenuDividerStyle", menuDividerStyle);

        Title = "SearchPage";
        BackgroundColor = Colors.White;
        // Hides the Shell navigation bar and turns off its back button, which leaves the bound
        // close button as the way out of the header.
        Shell.SetNavBarIsVisible(this, false);
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsEnabled = false });

        // Header with search icon, entry, close button and divider
        var headerBackground = new BoxView
        {
            BackgroundColor = (Color)appResources["RENVIRELBlue"]
        };
        // headerGrid has no row definitions, so the background and searchBarGrid share one cell
        // and the background is drawn behind the search bar.
        Grid.SetRow(headerBackground, 0);

        var searchIcon = new Image
        {
            HeightRequest = 40,
            HorizontalOptions = LayoutOptions.Start,
            Source = ImageSource.FromFile("search_white.png"),
            VerticalOptions = LayoutOptions.Start,
            WidthRequest = 20
        };
        Grid.SetRow(searchIcon, 1);
        Grid.SetColumn(searchIcon, 0);

        // The negative top margin of -7 moves the entry up so that it lines up with the icon in
        // the same row.
        SearchEntry = new Entry
        {
            Margin = new Thickness(15, -7, 0, 0),
            AutomationId = "EntrySearch",
            BackgroundColor = Colors.Transparent,
            FontSize = (double)appResources["Heading4FontSize"],
            IsEnabled = true,
            Placeholder = "Search....",
            PlaceholderColor = (Color)appResources["RENVIRELWhite"],
            Style = (Style)appResources["FreightSansProMediumEntryStyle"],
            TextColor = (Color)appResources["RENVIRELWhite"],
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(SearchEntry, 1);
        Grid.SetRowSpan(SearchEntry, 1);
        Grid.SetColumn(SearchEntry, 1);
        Grid.SetColumnSpan(SearchEntry, 2);
        SearchEntry.Loaded += OnEntryLoaded;
        SearchEntry.SetBinding(Entry.TextProperty, new Binding("SearchText", BindingMode.TwoWay));

        var closeButton = new Button
        {
            Margin = new Thickness(10, 0, 0, 0),
            Padding = new Thickness(0),
            BackgroundColor = Colors.Transparent,
            FontSize = (double)appResources["Heading3FontSize"],
            HeightRequest = 40,
            HorizontalOptions = LayoutOptions.End,
            Style = (Style)appResources["FreightSansProMediumStyle"],
            Text = "✕",
            TextColor = (Color)appResources["RENVIRELWhite"],
            VerticalOptions = LayoutOptions.Start
        };
        // Spanning rows 0 and 1 lets the button run from the 20-unit top row down through the star
        // row.
        Grid.SetRow(closeButton, 0);
        Grid.SetRowSpan(closeButton, 2);
        Grid.SetColumn(closeButton, 2);
        closeButton.SetBinding(Button.CommandProperty, "CloseSearchCommand");

        var headerDivider = new BoxView
        {
            BackgroundColor = (Color)appResources["RENVIRELWhite"],
            Style = (Style)appResources["HorizontalLineStyle"],
            VerticalOptions = LayoutOptions.Start
        };
        // The last row is fixed at 10 units and holds only the divider, which is meant to span the
        // columns beneath the icon and the entry.
        Grid.SetRow(headerDivider, 2);
        Grid.SetColumn(headerDivider, 0);
        Grid.SetColumnSpan(headerDivider, 3);

        // Rows are 20 units, the remaining height and 10 units; columns are sized to the icon and
        // then to the remaining width.
        var searchBarGrid = new Grid
        {
            Padding = new Thickness(20, 25),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            },
            RowDefinitions =
            {
                new RowDefinition(new GridLength(20)),
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(10))
            },
            Children = { searchIcon, SearchEntry, closeButton, headerDivider }
        };

        var headerGrid = new Grid
        {
            Children = { headerBackground, searchBarGrid }
        };
        Grid.SetRow(headerGrid, 0);

        // Topics shown before a search is performed
        var topicsTitleLabel = new Label
        {
            FontSize = 21,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Colors.Black
        };
        topicsTitleLabel.SetBinding(Label.TextProperty, "TopicsMenuItems");

        var topicsTitleFrame = new Frame
        {
            Margin = new Thickness(0, 10, 0, 5),
            BackgroundColor = Colors.Transparent,
            BorderColor = Colors.White,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            Content = topicsTitleLabel
        };
        // The title frame and the topic list share the IsSearchNotPerformed flag, so both appear
        // and disappear together.
        topicsTitleFrame.SetBinding(VisualElement.IsVisibleProperty, "IsSearchNotPerformed");

        var topicsCollection = new CollectionView
        {
            SelectionMode = SelectionMode.Single,
            ItemTemplate = CreateTopicsMenuItemTemplate()
        };
        // Items come from TopicsDetails, and each one is drawn by the template that
        // CreateTopicsMenuItemTemplate returns.
        topicsCollection.SetBinding(ItemsView.ItemsSourceProperty, "TopicsDetails");
        topicsCollection.SetBinding(VisualElement.IsVisibleProperty, "IsSearchNotPerformed");

        // Search results: the list from SearchPage.xaml
        SearchResultsList.SetBinding(VisualElement.IsVisibleProperty, "IsSearchPerformed");

        // Help and support link
        HelpAndSupportLabel = new Label
        {
            Margin = new Thickness(15, 10, 0, 0),
            Padding = new Thickness(10),
            FontAttributes = FontAttributes.None,
            FontFamily = "FreightSans-Pro-Medium",
            FontSize = 13,
            TextColor = Colors.Gray
        };
        Grid.SetRow(HelpAndSupportLabel, 0);
        HelpAndSupportLabel.SetBinding(Label.TextProperty, "Searchsupporttitle");

        RENVIRELSupportButton = new Button
        {
            Margin = new Thickness(15, 0, 0, 10),
            Padding = new Thickness(10),
            BackgroundColor = Colors.Transparent,
            FontAttributes = FontAttributes.None,
            FontFamily = "FreightSans-Pro-Medium",
            FontSize = 13,
            HorizontalOptions = LayoutOptions.Start,
            TextColor = (Color)appResources["RENVIRELBlue"]
        };
        Grid.SetRow(RENVIRELSupportButton, 1);
        RENVIRELSupportButton.Clicked += GotoGetHelpandSupport;
        RENVIRELSupportButton.SetBinding(Button.TextProperty, "Searchsupporttext");

        var supportGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            Children = { HelpAndSupportLabel, RENVIRELSupportButton }
        };
        // The support area uses the same IsSearchPerformed flag as the results list, so the two
        // show together and swap with the topic list.
        supportGrid.SetBinding(VisualElement.IsVisibleProperty, "IsSearchPerformed");

        // Order sets the vertical stacking: topic title, topic list, the saved results view, then
        // the support links; because of the visibility bindings, only one group shows at a time.
        var contentStack = new StackLayout
        {
            Children = { topicsTitleFrame, topicsCollection, results, supportGrid }
        };

        var contentScroll = new ScrollView
        {
            Orientation = ScrollOrientation.Vertical,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Content = contentStack
        };
        Grid.SetRow(contentScroll, 1);

        // Root grid: the header row is sized to its content, and the scroll area takes all of the
        // remaining height with no gap between them.
        Content = new Grid
        {
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            Children = { headerGrid, contentScroll }
        };
    }
}

#pragma warning restore CA1416 // Validate platform compatibility
