namespace RENVIREL.Models
{
    /// <summary>
    /// One row of the help and support list: a stored Support topic, or the Membership button
    /// appended after them. SupportDetailVM receives it as JSON through the route.
    /// </summary>
    public class SupportItem
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string Key { get; set; }
        public string Url { get; set; }
        public double WebViewHeight { get; set; }
    }
}
