using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
    [QueryProperty(nameof(VisibleSearchTopics), "visibleSearchTopics")]
    public partial class SortFilterVM : ObservableObject
    {
        private readonly ICommonRepo _contentRepo;
        private readonly ILogService _errorLog;
        [ObservableProperty]
        public string done;

        [ObservableProperty]
        string articleTypeName;
        public bool VisibleSearchTopics { get; set; }
        string Visiblebackbtn;

        [ObservableProperty]
        public RENVIREL.Models.CarouselItem currentCarouselItem;

        [ObservableProperty]
        public ObservableCollection<RENVIREL.Models.CarouselItem> carouselItems;

        [ObservableProperty]
        public ObservableCollection<RENVIREL.Models.CarouselItem> selectSortFilterList;

        [ObservableProperty]
        int carouselPosition;

        [ObservableProperty]
        string sortfilterType;

        public ICommand NavigateCommand { get; }
        public ICommand DoneNavigationCommand { get; }

        public SortFilterVM(ICommonRepo contentRepo, ILogService errorLog, string articleTypeName, bool visibleSearchTopics)
        {
            ArticleTypeName = articleTypeName;
            VisibleSearchTopics = visibleSearchTopics;
            _contentRepo = contentRepo;
            _errorLog = errorLog;
            NavigateCommand = new RelayCommand<string>(OnNavigateCommandExecuted);
            DoneNavigationCommand = new RelayCommand<SortFilterItem>(OnItemTapped);
            InitializeDataAsync();
        }
        ICommonRepo commonRepo;
        ILogService errorLog;
        string articleTypeNameHeader;
        public SortFilterVM(ICommonRepo commonRepo, ILogService errorLog, string articleTypeNameHeader)
        {
            this.commonRepo = commonRepo;
            this.errorLog = errorLog;
            this.articleTypeNameHeader = articleTypeNameHeader;
        }

        /// <summary>
        /// Clears staged TempSortFilterItems without awaiting, reconciles the remembered content
        /// type with ArticleTypeName, then builds the two tabs. Runs fire-and-forget from the
        /// constructor, so CarouselItems and Done are set some time after construction.
        /// </summary>
        private async Task InitializeDataAsync()
        {
            // Not awaited, so this clear may still be running when later repository calls start.
            _contentRepo.TruncateTableAsync<TempSortFilterItems>();
            try
            {
                var storedTypeNames = await _contentRepo.GetAllDataAsync<TempArticleTypename>();
                var existingArticleTypeName = storedTypeNames?.FirstOrDefault();

                // A TempArticleTypename row with a non-empty name means a content type was
                // remembered from an earlier visit.
                if (existingArticleTypeName != null && !string.IsNullOrEmpty(existingArticleTypeName.PreviousArticleTypeName))
                {
                    // When the type differs from the remembered one, the saved SortFilterItem
                    // choices are dropped so options from another listing are not reused. A null
                    // ArticleTypeName keeps the old row and the old choices.
                    if (ArticleTypeName != null && ArticleTypeName != existingArticleTypeName.PreviousArticleTypeName)
                    {
                        // If the article type has changed, update it in the repository
                        existingArticleTypeName.PreviousArticleTypeName = ArticleTypeName;
                        // Update the repository with the changed article type
                        await _contentRepo.TruncateTableAsync<TempArticleTypename>();
                        var tempArticleTypename = new TempArticleTypename
                        {
                            PreviousArticleTypeName = ArticleTypeName,
                        };
                        await _contentRepo.InsertDataAsync(tempArticleTypename);

                        // Only this branch clears SortFilterItem. The first visit and the
                        // same-type case keep whatever selections are stored.
                        await _contentRepo.TruncateTableAsync<SortFilterItem>(); //removing all the temp sort and filter selected values
                    }
                }
                else
                {
                    // If there is no existing value, insert the new article type
                    await _contentRepo.TruncateTableAsync<TempArticleTypename>();
                    var tempArticleTypename = new TempArticleTypename
                    {
                        PreviousArticleTypeName = ArticleTypeName,
                    };
                    await _contentRepo.InsertDataAsync(tempArticleTypename);
                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(InitializeDataAsync));
            }
            // Built after the type check, so the tabs show the choices saved for this type;
            // a tab already chosen (Filternavigation) is kept.
            var items = new List<RENVIREL.Models.CarouselItem>
        {
             new RENVIREL.Models.CarouselItem { Title = "Sort", Content = new Views.SortFilter.SortPage(ArticleTypeName) },
             new RENVIREL.Models.CarouselItem { Title = "Filter", Content = new Views.SortFilter.FilterPage(ArticleTypeName)}
        };
            // Tab order matters: index 0 must be Sort and index 1 Filter, because
            // OnNavigateCommandExecuted maps those names to these positions.
            CarouselItems = new ObservableCollection<RENVIREL.Models.CarouselItem>(items);
            CurrentCarouselItem = CarouselItems.ElementAtOrDefault(CarouselPosition);
            // Runs outside the try block, so a missing "donebutton" entry or a failed read ends
            // the method.
            Done = (await _contentRepo.GetSingleDataAsync<Dictionaries>("donebutton")).Value;

        }


        private async void OnNavigateCommandExecuted(string parameter)
        {
            // Unknown names keep the current position. For example, "Filter" gives 1, while
            // "Other" leaves CarouselPosition as it is.
            int newPosition = parameter switch
            {
                "Sort" => 0,
                "Filter" => 1,
                _ => CarouselPosition
            };
            CarouselPosition = newPosition;
            // ElementAtOrDefault returns null instead of throwing when the position is past the
            // end or the items are not loaded yet.
            CurrentCarouselItem = CarouselItems?.ElementAtOrDefault(CarouselPosition);
        }

        /// <summary>
        /// Saves the staged choices first, so the target page reads up-to-date SortFilterItem rows
        /// when it opens or refreshes.
        /// </summary>
        private async void OnItemTapped(SortFilterItem sortFilter)
        {
            try
            {
                // This must finish before navigating. If it ran later, the landing page could load
                // the previous selections.
                await StoreSelectedItemsAsync();
                await _contentRepo.GetAllDataAsync<SortFilterItem>();
                var parameters = new Dictionary<string, object>
                {
                    { "articleTypeName", ArticleTypeName }
                };
                // The article types below share ArticlesLandingPage. Any name not matched in this
                // chain falls through to TopicsArticlesLandingPage.
                if (ArticleTypeName == "News" || ArticleTypeName == "Case Study" ||
                    ArticleTypeName == "Guide" || ArticleTypeName == "Video" || ArticleTypeName == "FAQ")
                {
                    // With search topics hidden, the listing that opened the popup is replaced by a
                    // new one. Otherwise the existing page already on the stack is refreshed in
                    // place, with its back button set to "Search".
                    if (VisibleSearchTopics == false)
                    {
                        await ReplaceListingAsync(nameof(Views.ArticlesLandingPage), parameters);
                    }
                    else
                    {
                        Visiblebackbtn = "Search";
                        // The last matching page on the stack, the one the popup was opened on, is
                        // refreshed. If none is present, nothing happens.
                        var listing = Shell.Current.Navigation.NavigationStack.OfType<Views.ArticlesLandingPage>().LastOrDefault();
                        listing?.RefreshCollection(ArticleTypeName, Visiblebackbtn);
                    }
                }
                else if (ArticleTypeName == "Journals")
                {
                    if (VisibleSearchTopics == false)
                    {
                        await ReplaceListingAsync(nameof(Views.JournalMainLandingPage), parameters);
                    }
                    else
                    {
                        Visiblebackbtn = "Search";
                        var listing = Shell.Current.Navigation.NavigationStack.OfType<Views.JournalMainLandingPage>().LastOrDefault();
                        listing?.RefreshCollection(Visiblebackbtn);
                    }
                }
                else if (ArticleTypeName == "Favourites")
                {
                    // Favourites always replaces its page and ignores VisibleSearchTopics.
                    await ReplaceListingAsync(nameof(Views.EditFavouritesPage), parameters);
                }
                else if (ArticleTypeName == "Membership guides")
                {
                    // Membership listings are only ever refreshed in place, never navigated to.
                    var listing = Shell.Current.Navigation.NavigationStack.OfType<Views.MembershipGuideLandingPage>().LastOrDefault();
                    listing?.RefreshCollection(ArticleTypeName);
                }
                else if (ArticleTypeName == "Membership FAQs")
                {
                    var listing = Shell.Current.Navigation.NavigationStack.OfType<Views.MembershipFaqLandingPage>().LastOrDefault();
                    listing?.RefreshCollection(ArticleTypeName);
                }

                else
                {
                    if (VisibleSearchTopics == false)
                    {
                        await ReplaceListingAsync(nameof(Views.TopicsArticlesLandingPage), parameters);
                    }
                    else
                    {
                        Visiblebackbtn = "Search";
                        var listing = Shell.Current.Navigation.NavigationStack.OfType<Views.TopicsArticlesLandingPage>().LastOrDefault();
                        listing?.RefreshCollection(ArticleTypeName, Visiblebackbtn);
                    }
                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnItemTapped));
            }
        }

        /// <summary>
        /// Pushes a new listing page, which reads the saved choices, and drops the one that opened
        /// the popup, so Back leads where it led before.
        /// </summary>
        private static async Task ReplaceListingAsync(string route, Dictionary<string, object> parameters)
        {
            var listing = Shell.Current.CurrentPage;
            await Shell.Current.GoToAsync(route, parameters);
            if (listing != null && listing != Shell.Current.CurrentPage)
                Shell.Current.Navigation.RemovePage(listing);
        }

        /// <summary>
        /// Copies every staged TempSortFilterItems row into SortFilterItem, matched on Key.
        /// Unselected rows are copied too, so a cleared choice overwrites an earlier selected one.
        /// </summary>
        private async Task StoreSelectedItemsAsync()
        {
            try
            {
                var tempItems = await _contentRepo.GetAllDataAsync<TempSortFilterItems>();
                // This runs before the null check, so a null list throws here and goes to the
                // catch.
                var selectedItems = tempItems.Where(x => x.IsSelected).ToList();
                if (tempItems != null)
                {
                    foreach (var item in tempItems)
                    {
                        // Check if the item with the same Key already exists in the database
                        var existingItem = await _contentRepo.GetListOfData<SortFilterItem>(d => d.Key == item.Key);

                        // An update is built from the staged values instead of the fetched row. It
                        // relies on Key being the identity that the repository matches on.
                        if (existingItem.Any()) // If the item exists, update it
                        {
                            var itemToUpdate = new SortFilterItem
                            {
                                Key = item.Key,
                                Value = item.Value,
                                IsSelected = item.IsSelected
                            };
                            await _contentRepo.UpdateDataAsync(itemToUpdate);
                        }
                        else // If the item doesn't exist, insert it
                        {
                            var itemToInsert = new SortFilterItem
                            {
                                Key = item.Key,
                                Value = item.Value,
                                IsSelected = item.IsSelected
                            };
                            await _contentRepo.InsertDataAsync(itemToInsert);
                        }
                    }
                }
                await _contentRepo.GetAllDataAsync<SortFilterItem>();
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so OnItemTapped still navigates with
                // whatever rows were saved.
                await _errorLog.InsertErrorLogAsync(ex, this.GetType().Name, nameof(StoreSelectedItemsAsync));
            }
        }

        /// <summary>
        /// Public entry point for switching tabs by name, using the same "Sort"/"Filter" mapping as
        /// NavigateCommand.
        /// </summary>
        public async void Filternavigation(string sortfilterType)
        {
            try
            {
                OnNavigateCommandExecuted(sortfilterType);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
