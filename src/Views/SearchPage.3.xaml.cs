namespace RENVIREL.Views;

using RENVIREL.ViewModels;

public partial class SearchPage : ContentPage
{
    /// <summary>
    /// Starts as null, so any code reading it must handle that.
    /// </summary>
    private string Topics;

}
