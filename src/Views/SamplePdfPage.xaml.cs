/*
 * MAUI page code-behind whose constructor just loads the XAML layout.
 */
using Microsoft.Maui.Controls;

namespace RENVIREL.Views;

public partial class SamplePdfPage : ContentPage
{
	public SamplePdfPage()
	{
		InitializeComponent();
	}
}
