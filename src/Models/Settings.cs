/*
 * Plain key-value setting with an id, where every string starts empty.
 */
namespace RENVIREL.Models
{
    public class Settings
    {
        public string Id { get; set; } = string.Empty;
        public string Key { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;

    }
}
