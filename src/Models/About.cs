/*
 * Plain key-value record with an id and an order, where every string starts empty.
 */
namespace RENVIREL.Models
{
    public class About
    {
        public string Id { get; set; } = string.Empty;
        public string Key { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public string Order { get; set; } = string.Empty;
    }
}
