namespace RENVIREL.Models
{
    /// <summary>
    /// An id with a text value and an image source.
    /// </summary>
    public class ResourceItems
    {
        public int Id { get; set; }
        public string Value { get; set; }
        public string ImageSource { get; set; }
    }
}
