using Microsoft.Maui.Controls;

namespace RENVIREL.Views.Settings;

public partial class ManageHeaderView : ContentView
{
	public ManageHeaderView()
	{
		// Loads the paired XAML layout, so named child elements exist only after this call.
		InitializeComponent();
	}
}
