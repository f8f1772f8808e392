/*
 * Stores a previous article type name in a table with a single column.
 */
using SQLite;

namespace RENVIREL.DataModels
{
    [Table("TempArticleTypename")]
    public class TempArticleTypename
    {
        public string PreviousArticleTypeName { get; set; } = string.Empty;
    }
}
