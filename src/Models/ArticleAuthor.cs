/*
 * Holds one article's text, media and display flags for data binding, with two read-only values
 * computed from other fields and two change-notifying properties produced by the toolkit's source
 * generator. The plain auto-properties raise no PropertyChanged, so a bound view picks up their
 * later changes only when it rebinds. The generated SelectionFavourites and IfStar properties do
 * notify.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;

namespace RENVIREL.Models
{
    public partial class ArticleAuthor : ObservableObject
    {
        public string Id { get; set; }
        public string Title { get; set; } = string.Empty;
        public string ParentId { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string MetaKeyWords { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
        public string ArticleTypeName { get; set; } = string.Empty;
        public string Video { get; set; } = string.Empty;
        public string Image { get; set; } = string.Empty;
        public string OriginalImage { get; set; } = string.Empty;
        public string ObjectID { get; set; } = string.Empty;
        public string AuthorName { get; set; } = string.Empty;
        public double WebViewHeight { get; set; }
        public double ImageHeight { get; set; }
        public List<IntrestedArticle> IntrestedArticle { get; set; } = new List<IntrestedArticle>();
        public  DateTime? PublishedDate { get; set; }
        public string Subtitle { get; set; } = string.Empty;
        /// <summary>
        /// Empty when no date is set or the date equals DateTime.MinValue. Otherwise the day has no
        /// leading zero, the month name is spelled out in the current culture, and the year has
        /// four digits. The value is recomputed on every read.
        /// </summary>
        public string FormattedPublishedDate => PublishedDate.HasValue && PublishedDate.Value != DateTime.MinValue
            ? PublishedDate.Value.ToString("d MMMM yyyy")
            : string.Empty;
        public bool IsImageAvailable => !string.IsNullOrEmpty(Image);
        public bool IsFavArt { get; set; }
        public bool IsVisibleVideo { get; set; }
        public bool IsVisibleImage { get; set; }
        public bool IsNotVisibleImage { get; set; }
        public bool IsVisibleAuthorName { get; set; }
        public string YouTubeVideoLength { get; set; } = string.Empty;


        #region observable Properties to Bind
        /// <summary>
        /// The generator emits a SelectionFavourites property that raises PropertyChanged when it
        /// is set to a different value.
        /// </summary>
        [ObservableProperty]
        private string selectionFavourites = string.Empty;
        [ObservableProperty]
        public string ifStar = string.Empty;

        #endregion
    }
}
