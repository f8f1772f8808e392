/*
 * A popup whose OK button handler closes it, with its view model taken from the app's services.
 */
using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels.Settings;

namespace RENVIREL.Views.Settings;

public partial class HandleGenericErrorPopup : Popup
{
	public HandleGenericErrorPopup()
	{
		InitializeComponent();
		// GetService returns null if this view model type isn't registered, leaving bindings
		// unresolved.
		BindingContext = MauiProgram.CreateMauiApp().Services.GetService<HandleGenericErrorPopupVM>();
	}
private void OnOKButtonClicked(object sender, EventArgs e) => Close();
}
