/*
 * SQLite-mapped key-value row with a last-updated time.
 */
using SQLite;

namespace RENVIREL.Models
{
    public class Dictionary
    {
        public string Id { get; set; } = string.Empty;
        /// <summary>
        /// Key, not Id, is the primary key, so each key holds one row.
        /// </summary>
        [PrimaryKey]
        public string Key { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public DateTime? Updated { get; set; }
    }
}
