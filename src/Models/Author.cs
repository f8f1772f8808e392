/*
 * SQLite-mapped author record with a name and a subtitle, keyed by AuthorId.
 */
using SQLite;

namespace RENVIREL.Models
{
    public class Author
    {
        [PrimaryKey]
        public string AuthorId { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Subtitle { get; set; } = string.Empty;
    }
}
