using Microsoft.Maui.Controls;
using System.Net.Http;
using CommunityToolkit.Mvvm;
using CommunityToolkit.Mvvm.Input;
using HtmlAgilityPack;
using System.Net.Http.Headers;
using RENVIREL.ViewModels;
using Microsoft.Maui.Layouts;
using RENVIREL.Views;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Graphics;
using RENVIREL.Models;
using RENVIREL.Services;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Graphics.Text;
using System.Collections.Concurrent;
using Microsoft.Maui.Networking;
using RENVIREL.Data;


namespace RENVIREL.Views
{
    public partial class JournalDetailPage : ContentPage
    {
    }
}
