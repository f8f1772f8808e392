/*
 * One group of search results for an article type, with an optional view-all value and a flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace RENVIREL.Models
{
    public class SearchItems : ObservableObject
    {
        /// <summary>
        /// These are plain auto-properties, so despite the ObservableObject base none of them
        /// raises change notification.
        /// </summary>
        public string ArticleTypeName { get; set; }
        public ObservableCollection<ArticleAuthor> ArticleListData { get; set; }
        public string? Viewall { get; set; }
        public bool IsViewall { get; set; }

    }
}
