/*
 * Shows a list bound to a FeaturedArticleVM and opens an ArticleDetailPage when an item is picked.
 * The constructor takes the log service and view model from the app's services; selection handling
 * passes the view model's whole ArticleAuthorListData plus the chosen index, and logs failures
 * instead of throwing.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using RENVIREL.Models;
using RENVIREL.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using RENVIREL.Interfaces;

namespace RENVIREL.Views
{
    public partial class FeaturedArticlePage : ContentView
    {
        private readonly ILogService _errorLog;

        public string ArticleTypeName { get; set; }

        public FeaturedArticlePage()
        {
            InitializeComponent();
            var services = MauiProgram.CreateMauiApp().Services;
            _errorLog = services.GetService<ILogService>();
            this.BindingContext = services.GetService<FeaturedArticleVM>();
        }

        private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var selectedItem = e.CurrentSelection.FirstOrDefault() as ArticleAuthor;
                if (selectedItem != null)
                {
                    ((CollectionView)sender).SelectedItem = null;

                    var viewModel = this.BindingContext as FeaturedArticleVM;
                    int selectedIndex = viewModel.ArticleAuthorListData.IndexOf(selectedItem);

                    await Navigation.PushAsync(new ArticleDetailPage(viewModel.ArticleAuthorListData, selectedIndex));
                }
            }
            catch (Exception ex)
            {
                // Async void handler, so errors are logged with the page type and handler name
                // rather than rethrown.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "OnSelectionChanged");
            }
        }
    }
}
