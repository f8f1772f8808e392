using CommunityToolkit.Maui.Core.Extensions;
using RENVIREL.Models;
using RENVIREL.ViewModels;

namespace RENVIREL.Views
{
    public partial class ArticleDetailPage : ContentPage
    {
    }
}
