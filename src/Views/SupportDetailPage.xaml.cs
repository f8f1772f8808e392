/*
 * Shows a support page whose WebView sends web and mail links outside the app through the system
 * launcher, while YouTube addresses stay inside the WebView. The page's bindings come from a
 * SupportDetailVM resolved from the services of the app built by MauiProgram.CreateMauiApp.
 */
using System;
using RENVIREL.Helpers;
using RENVIREL.Interfaces;
using RENVIREL.ViewModels;
using RENVIREL.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using HtmlAgilityPack;
using RENVIREL.Models;
using Microsoft.Maui.Dispatching;

namespace RENVIREL.Views;

public partial class SupportDetailPage : ContentPage
{
    private readonly ILogService _errorLog;
    private string ArticleTypeName;
    private ArticleAuthor matchingArticleAuthor;

    public SupportDetailPage()
    {
        InitializeComponent();
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<SupportDetailVM>();
    }

    private async void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
    {
        // Launcher failures are caught and dropped, so a link that cannot be opened leaves the
        // page where it was.
        try
        {
            var url = e.Url;

            if ((url.StartsWith("http://") || url.StartsWith("https://") || url.StartsWith("mailto:"))
                && !url.StartsWith("https://www.youtube.com")
                && !url.StartsWith("//www.youtube.com"))
            {
                // This is set before the await, because the handler returns to the WebView at its
                // first await and the WebView reads Cancel then.
                e.Cancel = true;// Prevent the WebView from navigating to the URL
                await Launcher.OpenAsync(url);

            }
        }
        catch (Exception)
        {
        }
       
    }




}
