namespace RENVIREL.Views;

/// <summary>
/// Header of the pushed pages: back to the previous page, and the logo.
/// </summary>
public partial class MainContentBack : ContentView
{
    public MainContentBack()
    {
        InitializeComponent();
    }

    private async void BackButton_Clicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
    }
}
