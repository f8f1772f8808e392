/*
 * Models one selectable option keyed by Key. The toolkit generates an observable IsSelected
 * property from the isSelected field, which raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using SQLite;

namespace RENVIREL.Models
{
    public partial class SortFilter : ObservableObject
    {
        [PrimaryKey] public string Key { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public string ArticleTypeName { get; set; } = string.Empty;
        [ObservableProperty]
        public bool isSelected;
    }
}
