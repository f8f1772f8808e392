using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// Builds the article cards that the listing and reading pages show from the stored articles:
    /// author from AuthorArticleRelations, image from the unpacked MediaFiles folder, favourite
    /// state from FavArticles.
    /// </summary>
    public static class ArticleList
    {
        public static async Task<List<ArticleAuthor>> LoadAsync(ICommonRepo repo, Func<Articles, bool> predicate)
        {
            var articles = (await repo.GetAllDataAsync<Articles>()).Where(predicate).ToList();
            var authors = (await repo.GetAllDataAsync<Authors>()).ToDictionary(a => a.AuthorId);
            var authorOf = (await repo.GetAllDataAsync<AuthorArticleRelations>())
                .GroupBy(r => r.ArticleId).ToDictionary(g => g.Key, g => g.First().ObjectId);
            var favourites = (await repo.GetListOfData<FavArticles>(f => f.IsFavArt)).Select(f => f.Id).ToHashSet();
            string imageDirectory = Path.Combine(FileSystem.AppDataDirectory, "MediaFiles");
            return articles.Select(item =>
            {
                authors.TryGetValue(authorOf.GetValueOrDefault(item.Id) ?? string.Empty, out var author);
                return new ArticleAuthor
                {
                    Id = item.Id,
                    ParentId = item.ParentId,
                    Title = item.Title,
                    Description = item.Metadescription,
                    MetaKeyWords = item.Metakeywords,
                    Body = item.Body,
                    Url = item.Url,
                    ArticleTypeName = item.ArticleTypeName,
                    Video = item.Video,
                    OriginalImage = item.Image,
                    Image = string.IsNullOrEmpty(item.Image) ? string.Empty : Path.Combine(imageDirectory, item.Image),
                    ObjectID = author?.AuthorId ?? string.Empty,
                    AuthorName = author?.Name ?? string.Empty,
                    Subtitle = author?.Subtitle ?? string.Empty,
                    IsVisibleAuthorName = author != null,
                    PublishedDate = item.Date,
                    IsFavArt = favourites.Contains(item.Id),
                    IsVisibleVideo = !string.IsNullOrEmpty(item.Video),
                    IsVisibleImage = !string.IsNullOrEmpty(item.Image),
                    IsNotVisibleImage = string.IsNullOrEmpty(item.Image),
                    YouTubeVideoLength = item.YouTubeVideoLength,
                };
            }).ToList();
        }

        /// <summary>
        /// Orders and filters a listing by the SortFilterItem rows saved for its article type (the
        /// type the sort/filter popup was last opened for, kept in TempArticleTypename); choices
        /// saved for another type leave the list as it is. Filter: the articles related to one of
        /// the chosen topics and, for Case Study, to one of the chosen interests; nothing chosen
        /// keeps all. Sort: most recent, most popular (Popular page views) or alphabetical descending
        /// (Z-A, as the option's key says).
        /// </summary>
        public static async Task<List<ArticleAuthor>> ApplySortFilterAsync(ICommonRepo repo, IEnumerable<ArticleAuthor> items, string articleTypeName)
        {
            var list = items.ToList();
            var savedFor = (await repo.GetAllDataAsync<TempArticleTypename>()).FirstOrDefault()?.PreviousArticleTypeName;
            if (string.IsNullOrEmpty(articleTypeName) || savedFor != articleTypeName)
                return list;
            var chosen = (await repo.GetListOfData<SortFilterItem>(s => s.IsSelected)).Select(s => s.Key).ToHashSet();
            if (chosen.Count == 0)
                return list;

            list = await FilterByAsync<Topics, TopicsArticleRelations>(repo, list, chosen, r => r.ObjectId, r => r.ArticleId);
            if (articleTypeName == "Case Study")
                list = await FilterByAsync<Interests, InterestsArticleRelations>(repo, list, chosen, r => r.ObjectId, r => r.ArticleId);

            if (chosen.Contains("sortoptionmostrecent"))
                return list.OrderByDescending(a => a.PublishedDate ?? DateTime.MinValue).ToList();
            if (chosen.Contains("sortoptionmostpopular"))
            {
                var views = (await repo.GetAllDataAsync<Popular>()).GroupBy(p => p.Id).ToDictionary(g => g.Key, g => g.Max(p => p.PageViews));
                return list.OrderByDescending(a => views.GetValueOrDefault(a.Id)).ToList();
            }
            if (chosen.Contains("sortoptionalphabeticaldescending"))
                return list.OrderByDescending(a => a.Title, StringComparer.CurrentCultureIgnoreCase).ToList();
            return list;
        }

        /// <summary>Keeps the articles related to a chosen row of TOption; none of them chosen keeps all.</summary>
        private static async Task<List<ArticleAuthor>> FilterByAsync<TOption, TRelation>(ICommonRepo repo, List<ArticleAuthor> list,
            HashSet<string> chosen, Func<TRelation, string> objectId, Func<TRelation, string> articleId)
            where TOption : Models.InterstItems, new() where TRelation : class, new()
        {
            var ids = (await repo.GetAllDataAsync<TOption>()).Select(o => o.Id).Where(chosen.Contains).ToHashSet();
            if (ids.Count == 0)
                return list;
            var related = (await repo.GetAllDataAsync<TRelation>()).Where(r => ids.Contains(objectId(r))).Select(articleId).ToHashSet();
            return list.Where(a => related.Contains(a.Id)).ToList();
        }
    }
}
