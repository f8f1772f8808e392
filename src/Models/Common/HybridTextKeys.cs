namespace RENVIREL.Models.Common
{
    /// <summary>
    /// Built-in texts for the home tabs, shown when the Dictionaries table has no value for their key.
    /// </summary>
    public static class HybridTextKeys
    {
        public const string Featured = "Featured";
        public const string MyNews = "My news";
        public const string Popular = "Popular";
    }
}
