/*
 * Describes one article stored as a row of the Articles table and keyed by Id. String fields
 * default to empty, while the two dates are nullable, so a missing date stays distinct from a set
 * one.
 */
using System;
using System.Text.Json.Serialization;
using SQLite;

namespace RENVIREL.DataModels
{
    [Table("Articles")]
    public class Articles
    {
        /// <summary>
        /// Id is the primary key, so inserting a second row with the same Id fails unless the
        /// insert replaces the existing row.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; } = string.Empty;
        public string ParentId { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string Metadescription { get; set; } = string.Empty;
        public string Metakeywords { get; set; } = string.Empty;
        /// <summary>
        /// Nullable, so an article with no update time stores NULL instead of DateTime.MinValue.
        /// </summary>
        public DateTime? Updated { get; set; }
        public string Body { get; set; } = string.Empty;
        public DateTime? Date { get; set; }
        public string Url { get; set; } = string.Empty;
        public string Video { get; set; } = string.Empty;
        public string AudioFile { get; set; } = string.Empty;
        public string Image { get; set; } = string.Empty;
        /// <summary>
        /// The integer fields default to 0 when the source gives no value.
        /// </summary>
        public int SortOrder { get; set; }
        public int ArticleType { get; set; }
        public string ArticleTypeName { get; set; } = string.Empty;
        public string SitecoreItemPath { get; set; } = string.Empty;
        public string SitecoreTemplateName { get; set; } = string.Empty;
        public int AdvertType { get; set; }
        public int ArticleRelationType { get; set; }
        public string YouTubeVideoLength { get; set; } = string.Empty;
    }
}
