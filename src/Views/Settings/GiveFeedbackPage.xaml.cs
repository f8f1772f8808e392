/*
 * Binds the feedback page to a view model resolved from the app's service container.
 */
using RENVIREL.ViewModels.Settings;

namespace RENVIREL.Views.Settings;

public partial class GiveFeedbackPage : ContentPage
	{
		public GiveFeedbackPage()
		{
			InitializeComponent();
			BindingContext = MauiProgram.CreateMauiApp().Services.GetService<GiveFeedBackVM>();
		}
	}
