/*
 * Builds the topic and interest filter menus for one article type and records the user's
 * selections. The constructor starts loading on a background task without awaiting it, so the menu
 * lists stay null until that load finishes. Each menu entry is marked selected when the stored
 * SortFilterItem table has a selected entry with its key. Tapping an entry through
 * ItemSelectedCommand flips its flag and writes it to the TempSortFilterItems table, which is a
 * different table from the one read while loading.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
      public partial class FilterVM : ObservableObject
      {
            private readonly ICommonRepo _contentRepo;
            private readonly ILogService _errorLog;

            [ObservableProperty]
            public string filterTopics;

            [ObservableProperty]
            private string articleTypeName;

            [ObservableProperty] public string filterInterest;

            [ObservableProperty]
            public ObservableCollection<SortFilter> topicMenuItemList;

            [ObservableProperty]
            public ObservableCollection<SortFilter> interestMenuItemList;
            /// <summary>
            /// The expression body builds a new Command each time this property is read.
            /// </summary>
            public ICommand ItemSelectedCommand =>
      new Command<SortFilter>(OnItemSelected);

            public FilterVM(ICommonRepo contentRepo, ILogService errorLog, string articleTypeName)
            {
                  ArticleTypeName = articleTypeName;
                  _contentRepo = contentRepo;
                  _errorLog = errorLog;

                  // This call is not awaited, so the constructor returns before any data arrives,
                  // and the list properties raise change notifications when they are set later.
                  Task.Run(() => InitializeDataAsync());

            }

            private async Task InitializeDataAsync()
            {
                  FilterTopics = (await _contentRepo.GetSingleDataAsync<DataModels.Dictionaries>("filtertopicsheadertext")).Value;
                  var topicsMenuItems = await _contentRepo.GetAllDataAsync<DataModels.Topics>();

                  List<DataModels.SortFilterItem> storedItems = await _contentRepo.GetAllDataAsync<DataModels.SortFilterItem>();

                  // Only the exact string "Case Study" gets an interest menu, and for any other
                  // type InterestMenuItemList and FilterInterest stay unset.
                  if (ArticleTypeName == "Case Study")
                  {
                        FilterInterest = (await _contentRepo.GetSingleDataAsync<DataModels.Dictionaries>("filterinterestsheadertext")).Value;

                        var interestMenuItems = await _contentRepo.GetAllDataAsync<DataModels.Interests>();

                        InterestMenuItemList = new ObservableCollection<SortFilter>(
                        interestMenuItems.Select(menuItem =>
                              new SortFilter
                              {
                                    Key = menuItem.Id,
                                    Value = menuItem.Title,
                                    ArticleTypeName = ArticleTypeName,
                                    IsSelected = storedItems.Any(s => s.Key == menuItem.Id && s.IsSelected)
                              }));
                  }

                  // An entry is selected if any stored item with the same key is selected, so
                  // stored keys A (selected) and B (not selected) mark only topic A.
                  TopicMenuItemList = new ObservableCollection<SortFilter>(
                        topicsMenuItems.Select(menuItem =>
                              new SortFilter
                              {
                                    Key = menuItem.Id,
                                    Value = menuItem.Title,
                                    ArticleTypeName = ArticleTypeName,
                                    IsSelected = storedItems.Any(s => s.Key == menuItem.Id && s.IsSelected)
                              }));
            }
            private async void OnItemSelected(SortFilter item)
            {
                  if (item is not null)
                  {
                        // The flag is flipped before the write, so the stored value is the new
                        // state.
                        item.IsSelected = !item.IsSelected;

                        var menuItem = await _contentRepo.GetSingleDataAsync<DataModels.TempSortFilterItems>(item.Key);

                        // When the key is found, the existing temporary row is updated; otherwise
                        // a new row is inserted with the same key, title and flag.
                        if (menuItem is not null)
                        {
                              menuItem.IsSelected = item.IsSelected;
                              await _contentRepo.UpdateDataAsync<DataModels.TempSortFilterItems>(menuItem);
                        }
                        else
                        {
                              var insertItem = new DataModels.TempSortFilterItems { Key = item.Key, Value = item.Value, IsSelected = item.IsSelected };
                              await _contentRepo.InsertDataAsync<DataModels.TempSortFilterItems>(insertItem);
                        }

                  }

            }
      }
}
