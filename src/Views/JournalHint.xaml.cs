/*
 * Shows a journal hint popup bound to a HintVM, and its click handler closes the popup.
 */
using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels;

namespace RENVIREL.Views;

public partial class JournalHint : Popup
{

	public JournalHint()
	{
		InitializeComponent();

		BindingContext = MauiProgram.CreateMauiApp().Services.GetService<HintVM>();
	}

    private async void JournalHintClick(object sender, EventArgs e)
    {
		Close();
		// Persists a true PopupShownJournals preference after closing the popup.
		Preferences.Set("PopupShownJournals", true);
    }
}
