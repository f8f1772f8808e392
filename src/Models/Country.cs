/*
 * Selectable country entry whose IsSelected raises change notification for bindings.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace RENVIREL.Models
{
    public class Country : ObservableObject
    {
        private bool isSelected;

        public string Id { get; set; }
        public string Title { get; set; }

        public bool IsSelected
        {
            get => isSelected;
            // SetProperty raises PropertyChanged only when the value actually changes.
            set => SetProperty(ref isSelected, value);
        }
    }
}
