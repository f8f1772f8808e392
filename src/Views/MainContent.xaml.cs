namespace RENVIREL.Views;

/// <summary>
/// Header of the top-level pages: the menu button (only where the page has a flyout), the logo,
/// and the search button.
/// </summary>
public partial class MainContent : ContentView
{
    public MainContent()
    {
        InitializeComponent();
    }

    protected override void OnParentSet()
    {
        base.OnParentSet();
        WatchForPage(this);
    }

    // The header is placed before its page exists, so wait until an ancestor reaches a Page.
    void WatchForPage(Element element)
    {
        while (element.Parent != null && element is not Page)
            element = element.Parent;
        if (element is Page page)
            MenuButton.IsVisible = HasFlyout(page);
        else if (element != this)
            element.ParentChanged += OnAncestorParentChanged;
    }

    void OnAncestorParentChanged(object sender, EventArgs e)
    {
        var element = (Element)sender;
        element.ParentChanged -= OnAncestorParentChanged;
        WatchForPage(element);
    }

    // A page's own Shell.FlyoutBehavior wins; otherwise the Shell's applies.
    static bool HasFlyout(Page page)
    {
        var behavior = page.IsSet(Shell.FlyoutBehaviorProperty)
            ? Shell.GetFlyoutBehavior(page)
            : Shell.Current?.FlyoutBehavior ?? FlyoutBehavior.Disabled;
        return behavior == FlyoutBehavior.Flyout;
    }

    private void MenuButton_Clicked(object sender, EventArgs e)
    {
        if (Shell.Current?.FlyoutContent != null)
            Shell.Current.FlyoutIsPresented = true;
    }

    private async void SearchButton_Clicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("SearchPage");
    }
}
