/*
 * Page whose binding context is a membership card view model resolved from a newly built app's
 * service provider.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using RENVIREL.ViewModels;

namespace RENVIREL.Views
{
	public partial class TheRenvirelWebsitePage : ContentPage
	{
		public TheRenvirelWebsitePage()
		{
			InitializeComponent();
			BindingContext = MauiProgram.CreateMauiApp().Services.GetService<MembershipCardPageVM>();
		}
	}
}
