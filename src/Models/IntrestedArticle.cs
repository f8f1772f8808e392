/*
 * Display record for one article in an interests list, with its id, title, type, link, keywords
 * and image.
 */
namespace RENVIREL.Models
{
    public class IntrestedArticle
    {
        public string IntrestedID { get; set; } = string.Empty;
        public string IntrestedTittle { get; set; } = string.Empty;
        public string ArticleTypeName { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
        public string MetaKeyWords { get; set; } = string.Empty;
        public string IntrestedImage { get; set; } = string.Empty;
        /// <summary>
        /// The three visibility flags are set independently, and nothing here keeps them consistent
        /// with each other or with the image value.
        /// </summary>
        public bool IsVisibleVideo { get; set; }
        public bool IsVisibleImage { get; set; }
        public bool IsNotVisibleImage { get; set; }
    }
}
