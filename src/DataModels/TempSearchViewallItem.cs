/*
 * Holds one search or view-all result row in its own table, combining article text, image, author
 * and display flags.
 */
using System;
using SQLite;

namespace RENVIREL.DataModels;

[Table("TempSearchViewallItem")]
public class TempSearchViewallItem
{
    /// <summary>
    /// Id has no default and no PrimaryKey attribute, so it stays null until set and duplicate ids
    /// are not rejected.
    /// </summary>
    public string Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string ParentId { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public DateTime? PublishedDate { get; set; }
    /// <summary>
    /// Formats the date as day without a leading zero, full month name and four-digit year in the
    /// current culture. It is null when PublishedDate is null.
    /// </summary>
    public string FormattedPublishedDate => PublishedDate?.ToString("d MMMM yyyy");
    public string Video { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
    public string MetaKeyWords { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public string ArticleTypeName { get; set; } = string.Empty;
    public string Image { get; set; } = string.Empty;
    public string OriginalImage { get; set; } = string.Empty;
    public string ObjectID { get; set; } = string.Empty;
    public string AuthorName { get; set; } = string.Empty;
    public string Subtitle { get; set; } = string.Empty;
    /// <summary>
    /// True only when Image is neither null nor empty, so a whitespace-only value still counts as
    /// available.
    /// </summary>
    public bool IsImageAvailable => !string.IsNullOrEmpty(Image);
    public bool IsFavArt { get; set; }
    public bool IsVisibleVideo { get; set; }
    public bool IsVisibleImage { get; set; }
    public string YouTubeVideoLength { get; set; } = string.Empty;
}
