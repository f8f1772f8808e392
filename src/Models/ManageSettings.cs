/*
 * Selectable settings entry with a name, image, title, order and update time, shaped like
 * InterstItems.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace RENVIREL.Models
{
    public partial class ManageSettings : ObservableObject
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Image { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// The toolkit generates a public IsSelected property from this field; bindings are
        /// notified only when that property is set, not the field.
        /// </summary>
        [ObservableProperty]
        public bool isSelected;
        public int Order { get; set; }
        public int AppSpecific { get; set; }
        public DateTime? Updated { get; set; }
    }
}
