/*
 * Defines the article payload, in which ArticleRoot groups a list of Articles with seven lists of
 * link rows. Each link row pairs an ArticleId with an ObjectId. Each link class is mapped by the
 * sqlite-net Table attribute to its own table named after the class, so one ArticleRoot can be
 * stored list by list. None of the link classes declares a primary key, so the table itself does
 * not stop the same pair from being stored twice.
 */
using SQLite;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RENVIREL.DataModels
{
    [Table("ArticleToArticleRelations")]
    public class ArticleToArticleRelations
    {
        /// <summary>
        /// Both ids default to empty rather than null, so a row built without them stores empty
        /// strings, not NULL.
        /// </summary>
        public string ArticleId { get; set; } = string.Empty;
        public string ObjectId { get; set; } = string.Empty;
    }

    [Table("AuthorArticleRelations")]
    public class AuthorArticleRelations
    {
        public string ArticleId { get; set; } = string.Empty;
        public string ObjectId { get; set; } = string.Empty;
    }

    [Table("InterestsArticleRelations")]
    public class InterestsArticleRelations
    {
        public string ArticleId { get; set; } = string.Empty;
        public string ObjectId { get; set; } = string.Empty;
    }

    [Table("RegionsArticleRelations")]
    public class RegionsArticleRelations
    {
        public string ArticleId { get; set; } = string.Empty;
        public string ObjectId { get; set; } = string.Empty;
    }

    [Table("RolesArticleRelations")]
    public class RolesArticleRelations
    {
        public string ArticleId { get; set; } = string.Empty;
        public string ObjectId { get; set; } = string.Empty;
    }
    /// <summary>
    /// Has no Table attribute, so it is only a container. Every list starts empty, so a list the
    /// caller never sets reads as empty rather than null, and callers can iterate without null
    /// checks.
    /// </summary>
    public class ArticleRoot
    {
        /// <summary>
        /// Articles is the only list holding article content; the other seven hold link rows that
        /// refer back to it through ArticleId.
        /// </summary>
        public List<Articles> Articles { get; set; } = new List<Articles>();
        public List<AuthorArticleRelations> AuthorArticleRelations { get; set; } = new List<AuthorArticleRelations>();
        public List<RolesArticleRelations> RolesArticleRelations { get; set; } = new List<RolesArticleRelations>();
        public List<RegionsArticleRelations> RegionsArticleRelations { get; set; } = new List<RegionsArticleRelations>();
        public List<InterestsArticleRelations> InterestsArticleRelations { get; set; } = new List<InterestsArticleRelations>();
        public List<TopicsArticleRelations> TopicsArticleRelations { get; set; } = new List<TopicsArticleRelations>();
        public List<ArticleToArticleRelations> ArticleToArticleRelations { get; set; } = new List<ArticleToArticleRelations>();
        public List<SupportToArticleRelations> SupportToArticleRelations { get; set; } = new List<SupportToArticleRelations>();
    }

    [Table("SupportToArticleRelations")]
    public class SupportToArticleRelations
    {
        public string ArticleId { get; set; } = string.Empty;
        public string ObjectId { get; set; } = string.Empty;
    }

    [Table("TopicsArticleRelations")]
    public class TopicsArticleRelations
    {
        public string ArticleId { get; set; } = string.Empty;
        public string ObjectId { get; set; } = string.Empty;
    }
}
