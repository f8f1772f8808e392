/*
 * Reusable content view whose constructor only loads its XAML-declared layout.
 */
using RENVIREL.ViewModels;

namespace RENVIREL.Views.Settings;

public partial class DocumentHeader : ContentView
{
	public DocumentHeader()
	{
		// Without this call the view renders empty and named elements stay null.
		InitializeComponent();
	}
}
