/*
 * Builds the page around its injected view model, binds it, and hands the view model the page's
 * carousel control.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using RENVIREL.Models;
using RENVIREL.Utility;
using RENVIREL.ViewModels;

namespace RENVIREL.Views;

public partial class EditFavouritesDetailPage : ContentPage
{
	public EditFavouritesDetailPage(EditFavouritesDetailVM editFavouritesDetailVM)
	{
		// Must run first, so carouselView exists before it is handed over below.
		InitializeComponent();
		BindingContext = _viewModel = editFavouritesDetailVM;
		editFavouritesDetailVM.scrollView = carouselView;
	}
}
