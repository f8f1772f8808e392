/*
 * Popup hint bound to a HintVM taken from a newly built app's services, which closes itself when
 * its click handler runs.
 */
using System;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using RENVIREL.ViewModels;

namespace RENVIREL.Views.HintPages;

public partial class HomeHint : Popup
{
	public HomeHint()
	{
		InitializeComponent();
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<HintVM>();
    }

    private async void HomeHintClick(object sender, EventArgs e)
    {
        try
        {
            // Any exception from Close is caught and ignored, so this async void handler never
            // passes it on.
            Close();
        }
        catch (Exception)
        {
        }
    }
}
