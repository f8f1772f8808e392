using System;
using System.Web;
using CommunityToolkit.Maui.ImageSources;
using HtmlAgilityPack;
using Microsoft.Maui.Controls.Shapes;
using CommunityToolkit.Maui.Alerts;
using RENVIREL.ViewModels;
using RENVIREL.Models;
using RENVIREL.Helpers;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui.Layouts;
using System.Data.Common;
using Microsoft.Maui.Graphics;
using RENVIREL.Resx;

namespace RENVIREL.Views;

public partial class ArticleDetailPage : ContentPage
{
    public ArticleDetailPage()
    {
        InitializeComponent();
        // The IsDark resource is stored before BindingContext is assigned.
        this.Resources["IsDark"] = App.IsDark;
       BindingContext = new ArticleDetailVM();
    }

    public ArticleDetailVM ViewModel => (ArticleDetailVM)BindingContext;

    public ArticleDetailPage(ArticleAuthor selectArticle, ArticleAuthor article)
    {
        InitializeComponent();
        this.Resources["IsDark"] = App.IsDark;
        // The 'as' cast leaves Items null when ArticleAuthorList is not an ObservableCollection.
        BindingContext = new ArticleDetailVM()
        {
            SelectedTitle = selectArticle.ArticleName,
            ArticleTypeName = article.ArticleTypeName,
            SelectedArticle = selectArticle,
            Items = article.ArticleAuthorList as ObservableCollection<ArticleAuthor>
        };
    }
    public ArticleDetailPage(ObservableCollection<ArticleAuthor> Items, int IndexLocation)
    {
        // On an out-of-range IndexLocation, the exception is only logged, and BindingContext stays
        // unset, so ViewModel returns null.
        try
        {
            InitializeComponent();
            this.Resources["IsDark"] = App.IsDark;
            BindingContext = new ArticleDetailVM
            {
                SelectedTitle = Items[IndexLocation].ArticleName,
                ArticleTypeName = Items[IndexLocation].ArticleTypeName,
                SelectedArticle = Items[IndexLocation],
                Items = Items,
                CurrentIndex = IndexLocation
            };
        }
        catch (Exception ex)
        {
            Console.WriteLine("Exception occurred: " + ex.Message);
        }
    }

    public ArticleDetailPage(ObservableCollection<ArticleAuthor> Items, LinkArticlesVM viewModel, int selectedIndex, string url = "")
    {
        try
        {
        InitializeComponent();

        this.Resources["IsDark"] = App.IsDark;
        // The handler runs on every matching change for as long as viewModel raises events, so
        // each load of ArticleAuthorListData pushes another page. Because it is async, its
        // exceptions are not caught by the surrounding try.
        viewModel.PropertyChanged += async (sender, args) =>
       {
            if (args.PropertyName == "ArticleAuthorListData")
            {
                if (viewModel != null)
                {
                    if (viewModel.ArticleAuthorListData is not null && matchingArticleAuthor != null)
                    {
                        // FirstOrDefault returns null when no Url equals url, so the one-item list
                        // may hold null.
                        matchingArticleAuthor = viewModel.ArticleAuthorListData.FirstOrDefault(author => author.Url == url);
                        var s = new ObservableCollection<ArticleAuthor>
                        {
                            matchingArticleAuthor
                        };
                        // The list has one element, so the new page reads index selectedIndex from
                        // it. Any exception there is caught and logged by that constructor.
                        await Navigation.PushAsync(new ArticleDetailPage(s, selectedIndex));
                    }
                }
            }
        };

        // If globalSelectAuthor is null, the lifted comparison is false, so the page binds to
        // Items[selectedIndex] instead of showing the loading state.
        if (globalSelectAuthor?.Count < 1)
            BindingContext = new ArticleDetailVM { Loading = true };
        else
            BindingContext = new ArticleDetailVM
            {
                SelectedTitle = Items[selectedIndex].ArticleName,
                ArticleTypeName = Items[selectedIndex].ArticleTypeName,
                SelectedArticle = Items[selectedIndex],
                Items = Items,
                CurrentIndex = selectedIndex
            };
        }
        catch (Exception ex)
        {
            
        }
    }
}
