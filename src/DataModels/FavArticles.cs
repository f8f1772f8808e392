/*
 * Stores one favourite flag per article in the FavArticles table, keyed by Id, so each article has
 * at most one row.
 */
using SQLite;

namespace RENVIREL.DataModels
{
    [Table("FavArticles")]
    public class FavArticles
    {
        [PrimaryKey]
        public string Id { get; set; } = string.Empty;
        public bool IsFavArt { get; set; }             
        public string ArticleTypeName { get; set; } = string.Empty;
    }
}
