/*
 * Holds an article's text, media links, keywords and publication date, plus two computed
 * properties for display.
 */
namespace RENVIREL.Models
{
    public class Article
    {
        /// <summary>
        /// Id has no initializer, so unlike the other strings it stays null until it is set.
        /// </summary>
        public string Id { get; set; }
        public string Title { get; set; } = string.Empty;
        public string ParentId { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty; 
        public DateTime? PublishedDate { get; set; }
        public string Video { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
        public string MetaKeyWords { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
        public string ArticleTypeName { get; set; } = string.Empty;
        public string Image { get; set; } = string.Empty;
        public string OriginalImage { get; set; } = string.Empty;
        /// <summary>
        /// Empty when no date is set or the date is DateTime.MinValue; otherwise gives the day
        /// without a leading zero, the full month name and a four-digit year, in the current
        /// culture.
        /// </summary>
        public string FormattedPublishedDate => PublishedDate.HasValue && PublishedDate.Value != DateTime.MinValue
            ? PublishedDate.Value.ToString("d MMMM yyyy")
            : string.Empty;
        /// <summary>
        /// True for any non-empty Image, including one made only of whitespace.
        /// </summary>
        public bool IsImageAvailable => !string.IsNullOrEmpty(Image);
        public bool IsFavArt { get; set; }
        public string YouTubeVideoLength { get; set; } = string.Empty;
    }

}
