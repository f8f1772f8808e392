/*
 * Pairs an article id with another object's id, both empty by default.
 */
namespace RENVIREL.Models
{
    public class AuthorArticleRelation
    {
        public string ArticleId { get; set; } = string.Empty;
        public string ObjectId { get; set; } = string.Empty;
    }
}
