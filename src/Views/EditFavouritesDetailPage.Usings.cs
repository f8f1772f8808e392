using RENVIREL.ViewModels;
using RENVIREL.Models;
using Microsoft.Maui.Controls;

namespace RENVIREL.Views
{
    public partial class EditFavouritesDetailPage : ContentPage
    {
    }
}
