namespace RENVIREL.Views;

public partial class SearchPage : ContentPage
{
	public SearchPage()
	{
		// Builds the XAML tree; named elements exist only after this call.
		InitializeComponent();
	}
}
