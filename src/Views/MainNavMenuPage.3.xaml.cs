using CommunityToolkit.Mvvm.Input;
using RENVIREL.Models;
using RENVIREL.ViewModels;

namespace RENVIREL.Views;

public partial class MainNavMenuPage : ContentView
{
	private string Topics;
}
