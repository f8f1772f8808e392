namespace RENVIREL.Models.Common
{
    /// <summary>
    /// Built-in texts shown when the Dictionaries table has no value for a key.
    /// </summary>
    public static class HybridTextKeys
    {
        public const string Featured = "Featured";
        public const string MyNews = "My news";
        public const string Popular = "Popular";
        public const string NewsInterestsHeader = "Your interests";
        public const string NewsInterestsDescription = "Choose the areas you work in.";
        public const string NewsTopicsHeader = "Your topics";
        public const string NewsTopicsDescription = "Choose the topics you want to read about.";
        public const string NewsContinue = "Continue";
        public const string NoArticlesMessage = "There are no articles here yet.";
        public const string NoFavouritesMessage = "You have no favourite articles yet.";
        public const string SearchSupportTitle = "Can't find what you are looking for?";
        public const string SearchSupportText = "Get help and support";
        public const string ViewAll = "View all";
        public const string Topics = "Topics";

        /// <summary>The stored text for the key, or the built-in text when it is missing or empty.</summary>
        public static string Text(IReadOnlyDictionary<string, string> texts, string key, string builtIn) =>
            texts.TryGetValue(key, out var value) && !string.IsNullOrEmpty(value) ? value : builtIn;
    }
}
