using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;

namespace RENVIREL.Models
{
    /// <summary>
    /// An id with a text value and an image source; in the menu, a folder of resource types
    /// that opens and closes.
    /// </summary>
    public partial class ResourceItems : ObservableObject
    {
        public int Id { get; set; }
        public string Value { get; set; }
        public string ImageSource { get; set; }

        public string FolderName { get; set; }
        public string GeneralMenuItem { get; set; }
        public string MenuItemName { get; set; }
        public ObservableCollection<DataModels.Resources> ResourcesItemList { get; set; } = new();

        [ObservableProperty]
        private bool isResourcesVisible;

        [ObservableProperty]
        private double chevronRotation;

        [RelayCommand]
        private void ToggleResources()
        {
            IsResourcesVisible = !IsResourcesVisible;
            ChevronRotation = IsResourcesVisible ? 90 : 0;
        }
    }
}
