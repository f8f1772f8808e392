/*
 * Builds the list of sort options shown for one article type and records which one the user picks.
 * The constructor starts loading without awaiting it, so SortMenuItemList stays null until the
 * repository calls finish. Option text comes from dictionary rows, and each option's selected flag
 * comes from the saved SortFilterItem rows. Each tap changes the flags in memory and then writes
 * every option's flag to a staged TempSortFilterItems row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using Microsoft.Maui.Controls;

namespace RENVIREL.ViewModels;

public partial class SortVM : ObservableObject
{
    private readonly ICommonRepo _contentRepo;
    private readonly ILogService _errorLog;
    [ObservableProperty] public string sortby;
    [ObservableProperty] private string articleTypeName;
    [ObservableProperty] public ObservableCollection<SortFilter> sortMenuItemList;

    public ICommand ItemSelectedCommand => new Command<SortFilter>(OnItemSelected);
    public List<Dictionaries> SortItems { get; set; }

    public SortVM(ICommonRepo contentRepo, ILogService errorLog, string articleTypeName)
    {
        ArticleTypeName = articleTypeName;
        _contentRepo = contentRepo;
        _errorLog = errorLog;
        InitializeDataAsync();
    }

    private async Task InitializeDataAsync()
    {
        // The header text is read straight from the dictionary row with key "sortheadertext".
        Sortby = (await _contentRepo.GetSingleDataAsync<Dictionaries>("sortheadertext")).Value;

        var dictionaryList = await _contentRepo.GetListOfData<Dictionaries>(d =>
            d.Key == "sortoptionmostrecent" ||
            d.Key == "sortoptionmostpopular" ||
            d.Key == "sortoptionalphabeticaldescending");

        var storedItems = await _contentRepo.GetAllDataAsync<SortFilterItem>();


        SortMenuItemList = new ObservableCollection<SortFilter>(
            dictionaryList.Select(menuItem => new SortFilter
            {
                Key = menuItem.Key,
                Value = menuItem.Value,
                ArticleTypeName = ArticleTypeName,
                IsSelected = storedItems.Any(s => s.Key == menuItem.Key && s.IsSelected)
            })
            .OrderByDescending(item => item.Value)
        );
    }

    private async void OnItemSelected(SortFilter selectedItem)
    {
        // Leaves at most one option selected: tapping an unselected option selects it and clears
        // the others, and tapping the selected option clears every option.
        foreach (var item in SortMenuItemList)
        {
            if (item == selectedItem)
            {
                item.IsSelected = !item.IsSelected;
            }
            else
            {
                item.IsSelected = false;
            }

            // Update sort filter items
            var temp = await _contentRepo.GetSingleDataAsync<TempSortFilterItems>(item.Key);
            // Looks the staged row up by the option's key, so each option has at most one staged
            // row that later taps update in place.
            if (temp != null)
            {
                temp.IsSelected = item.IsSelected;
                await _contentRepo.UpdateDataAsync(temp);
            }
            else
            {
                // Every option gets a staged row, so Done overwrites the saved choice by key; the
                // saved rows stay untouched until then.
                var tempsort = new TempSortFilterItems
                {
                    Key = item.Key,
                    Value = item.Value,
                    IsSelected = item.IsSelected
                };

                await _contentRepo.InsertDataAsync(tempsort);
            }
        }
    }
}
