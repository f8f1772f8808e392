namespace RENVIREL.Models
{
    /// <summary>
    /// An author's id, name and subtitle.
    /// </summary>
    public class Author
    {
        public string AuthorId { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Subtitle { get; set; } = string.Empty;
    }
}
