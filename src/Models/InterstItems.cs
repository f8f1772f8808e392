/*
 * Selectable interest entry with a name, image, order and update time, whose selection raises
 * change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace RENVIREL.Models
{
    public partial class InterstItems : ObservableObject
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Image { get; set; } = string.Empty;

        /// <summary>
        /// The toolkit generates a public IsSelected property from this field; bindings are
        /// notified only when that property is set, not the field.
        /// </summary>
        [ObservableProperty]
        public bool isSelected;
        public string Title { get; set; } = string.Empty;
        public int Order { get; set; }
        public int AppSpecific { get; set; }
        public DateTime? Updated { get; set; }
    }
}
