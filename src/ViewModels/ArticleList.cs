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
        /// Orders and filters a listing by the SortFilterItem rows saved for its article type.
        /// PLACEHOLDER: the search/sort/filter area implements the rules; until then the list is returned as it is.
        /// </summary>
        public static Task<List<ArticleAuthor>> ApplySortFilterAsync(ICommonRepo repo, IEnumerable<ArticleAuthor> items, string articleTypeName)
        {
            return Task.FromResult(items.ToList());
        }
    }
}
