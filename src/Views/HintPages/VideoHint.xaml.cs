/*
 * Popup bound to a HintVM that, when clicked, closes and sets a stored preference flag.
 */
using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels;

namespace RENVIREL.Views.HintPages;

public partial class VideoHint : Popup
{
	public VideoHint()
	{
		InitializeComponent();
		BindingContext = MauiProgram.CreateMauiApp().Services.GetService<HintVM>();
	}
	private async void VideoHintClick(object sender, EventArgs e)
	{
		Close();
		// Preferences values persist across app restarts.
		Preferences.Set("PopupShownPodcasts and videos", true);
	}
}
