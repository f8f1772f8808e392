namespace RENVIREL.Views;

public partial class EditFavouritesDetailPage : ContentPage
{
	/// <summary>
	/// Loads the page's XAML markup; no view model is assigned here.
	/// </summary>
	public EditFavouritesDetailPage()
	{
		InitializeComponent();
	}
}
