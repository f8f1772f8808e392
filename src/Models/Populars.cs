/*
 * Page-view count for an id, kept as a string.
 */
namespace RENVIREL.Models
{
    public class Populars
    {
        public string Id { get; set; }
        public string PageViews { get; set; } = string.Empty;
    }
}
