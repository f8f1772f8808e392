/*
 * Opens the detail page for a linked article once a view model has loaded its article list.
 */
using RENVIREL.Models;
using RENVIREL.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;

namespace RENVIREL.Views;

public partial class JournalDetailPage : ContentPage
{
	async void HandleViewModelPropertyChanged(LinkArticlesVM viewModel, string url, int selectedIndex, object sender, PropertyChangedEventArgs args)
	{
		// Only a change to the list with a non-null value counts. The first entry whose Url
		// matches exactly and case-sensitively wins, and with no match nothing opens.
		if (args.PropertyName == nameof(viewModel.ArticleAuthorListData) && viewModel.ArticleAuthorListData != null)
		{
			// Find the article data whose URL matches
			var target = viewModel.ArticleAuthorListData.FirstOrDefault(author => author.Url == url);

			if (target != null)
			{
				ObservableCollection<ArticleAuthor> selectedItems = new ObservableCollection<ArticleAuthor> { target };
				await Navigation.PushAsync(new ArticleDetailPage(selectedItems, selectedIndex));
			}
		}
	}

}
