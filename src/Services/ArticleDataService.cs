/*
 * Keeps the local SQLite tables for articles and their relation rows in step with an ArticleRoot
 * payload. DatabaseValidation opens one connection and takes one of two paths. When none of the
 * tables exist yet, it builds every table and bulk-inserts the payload. Otherwise it compares
 * per-table row counts with the payload's list sizes and clears and refills only the tables that
 * differ. Table names, model types in RENVIREL.DataModels and ArticleRoot property names are tied
 * together by name through reflection. After a build or a refill, a background pass reads each
 * article's video length from its video page and stores it through the common repository.
 */
using SQLite;
using RENVIREL.DataModels;
using System.Reflection;
using RENVIREL.Resources.Strings;
using RENVIREL.Interfaces;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Configuration;

namespace RENVIREL.Services
{
    public class ArticleDataService : IArticleDataService
    {
        private readonly ISQLiteDb _sqliteDb;
        private readonly ILogService _errorLog;
        private readonly ICommonRepo _commonRepo;
        private readonly IConfiguration _configuration;

        public ArticleDataService(ISQLiteDb sqliteDb, ILogService errorLog,ICommonRepo commonRepo, IConfiguration configuration)
        {
            _configuration = configuration;
            _sqliteDb = sqliteDb;
            _errorLog = errorLog;
            _commonRepo = commonRepo;
        }
        /// <summary>
        /// Returns true after a first build, false after a refill or any caught exception, and true
        /// when all stored counts already match the payload.
        /// </summary>
        public async Task<bool> DatabaseValidation(ArticleRoot articleRootData)
        {
            try
            {
                string dbPath = _sqliteDb.GetDatabasePath();
                using (var conn = new SQLiteConnection(dbPath))
                {
                    // Any() is false only when none of the required tables exist, which is treated
                    // as a fresh database; a single existing table sends the run to the count
                    // comparison instead.
                    if (!RequiredTables.Any(table => TableExists(conn, table)))
                    {
                        await InitializeDatabaseAsync(conn, articleRootData);
                        // Started without awaiting, so the result is returned while video lengths
                        // are still being fetched; failures there are logged inside
                        // YoutubeVideoLengthInsert and never reach this method.
                        _ = Task.Run(() => YoutubeVideoLengthInsert());
                        return true;
                    }
                    // Each missing name is resolved to its model type by the same naming rule that
                    // RequiredTables documents.
                    foreach (var tableName in RequiredTables.Where(table => !TableExists(conn, table)))
                        conn.CreateTable(Type.GetType($"RENVIREL.DataModels.{tableName}"));


                    // Only a database without any of the tables goes through initialisation. A
                    // table missing next to stored ones is created empty above, so the count
                    // comparison refills it without inserting the other tables' rows again.
                    var dbCounts = GetDatabaseRecordCounts(conn);
                    // Reads the payload list sizes; a null list on ArticleRoot throws here and
                    // ends in the catch, returning false.
                    var apiCounts = GetApiRecordCounts(articleRootData);

                    var mismatchedTables = GetMismatchedTables(dbCounts, apiCounts);
                    if (mismatchedTables.Count > 0)
                    {
                        await UpdateMismatchedTablesAsync(conn, articleRootData, mismatchedTables);
                        _ = Task.Run(() => YoutubeVideoLengthInsert());
                        return false;
                    }
                    else
                    {

                        // This branch is reached only with an empty list, so the comparison is
                        // always true here.
                        return mismatchedTables.Count == 0;
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the class and method name and reported as false rather
                // than rethrown.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(DatabaseValidation));
                return false;
            }
        }
        /// <summary>
        /// Reads all stored articles and keeps those with a non-empty Video value. Id extraction
        /// and length lookups run one after another; only the database updates run concurrently,
        /// collected in tasks and awaited together.
        /// </summary>
        private async Task YoutubeVideoLengthInsert()
        {
            try
            {

                var articles = await _commonRepo.GetAllDataAsync<Articles>();
                var articlesWithVideos = articles.Where(article => !string.IsNullOrEmpty(article.Video)).ToList();

                var tasks = new List<Task>();
                foreach (var article in articlesWithVideos)
                {

                    string videoId = await ExtractYouTubeVideoId(article.Video);
                    if (!string.IsNullOrEmpty(videoId))
                    {
                        string videoLength = await GetVideoLengthAsync(videoId);
                        // GetVideoLengthAsync returns an error message instead of throwing, so
                        // only a length in its hh:mm:ss form is stored, and the stored one is kept
                        // otherwise.
                        if (!TimeSpan.TryParseExact(videoLength, @"hh\:mm\:ss", null, out _))
                            continue;
                        article.YouTubeVideoLength = videoLength;
                        tasks.Add(_commonRepo.UpdateDataAsync(article));
                    }
                }
                await Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(YoutubeVideoLengthInsert));
            }
        }

        /// <summary>
        /// Takes the text after "/embed/" up to the first "?" or the end of the string. For
        /// example, ".../embed/abc123?rel=0" yields "abc123". Any exception is logged and an empty
        /// string is returned, which the caller skips.
        /// </summary>
        public async Task<string> ExtractYouTubeVideoId(string embedUrl)
        {
            try
            {
                string embedSubstring = "/embed/";
                int startIndex = embedUrl.IndexOf(embedSubstring) + embedSubstring.Length;
                int endIndex = embedUrl.IndexOf("?", startIndex);
                if (endIndex == -1)
                {
                    endIndex = embedUrl.Length;
                }
                return embedUrl.Substring(startIndex, endIndex - startIndex);
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(ExtractYouTubeVideoId));
            }
            return string.Empty;
        }

        /// <summary>
        /// Downloads the video page HTML and pulls the lengthSeconds value out with a regex,
        /// formatting it as hh:mm:ss; 3725 seconds becomes 01:02:05. Failures come back as message
        /// text rather than exceptions, so callers must check the format.
        /// </summary>
        public async Task<string> GetVideoLengthAsync(string videoId)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // The page address comes from the AppConfig:VideoPageUrl setting, with the id
                    // passed as the v query parameter.
                    string youTubeVideoUrl = $"{_configuration["AppConfig:VideoPageUrl"]}?v={videoId}";
                    string html = await httpClient.GetStringAsync(youTubeVideoUrl);

                    // Captures only the digits inside the quoted lengthSeconds field; a page
                    // without that field takes the else branch.
                    var match = Regex.Match(html, "\"lengthSeconds\":\"(\\d+)\"");
                    if (match.Success)
                    {
                        int seconds = int.Parse(match.Groups[1].Value);
                        TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
                        return timeSpan.ToString(@"hh\:mm\:ss");
                    }
                    else
                    {
                        return "Could not find video length.";
                    }
                }
            }
            catch (HttpRequestException httpEx)
            {
                return $"Network error: {httpEx.Message}";
            }
            catch (Exception ex)
            {
                return $"An error occurred: {ex.Message}";
            }
        }

        /// <summary>
        /// Clears every mismatched table first and then refills each from the ArticleRoot property
        /// of the same name, all in one transaction, so a failure rolls back both the deletes and
        /// the inserts. Errors are logged and not rethrown.
        /// </summary>
        private async Task UpdateMismatchedTablesAsync(SQLiteConnection conn, ArticleRoot articleRootData, List<string> mismatchedTables)
        {
            try
            {
                conn.BeginTransaction();
                foreach (var tableName in mismatchedTables)
                {
                    ClearTable(conn, tableName);
                }
                var articleRootType = typeof(ArticleRoot);

                foreach (var tableName in mismatchedTables)
                {
                    // A name with no matching ArticleRoot property, or a property whose value is
                    // not a list of objects, leaves its table cleared and empty.
                    var property = articleRootType.GetProperty(tableName);
                    if (property != null)
                    {
                        var dataSource = property.GetValue(articleRootData) as IEnumerable<object>;
                        if (dataSource != null)
                        {
                            conn.InsertAll(dataSource.ToList(), true);
                        }
                    }
                }
                conn.Commit();
            }
            catch (Exception ex)
            {
                conn.Rollback();
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(UpdateMismatchedTablesAsync));
            }
        }

        private void ClearTable(SQLiteConnection conn, string tableName)
        {
            // Any double quote in the name is doubled before the name is wrapped in double quotes,
            // so it stays a single quoted SQLite identifier.
            string sqlQuery = $"DELETE FROM \"{tableName.Replace("\"", "\"\"")}\"";
            conn.Execute(sqlQuery);
        }

        /// <summary>
        /// This list is rebuilt on every access. Each name must match a type in RENVIREL.DataModels
        /// and a property on ArticleRoot.
        /// </summary>
        public List<string> RequiredTables => new List<string>
        {
                "Articles","ArticleToArticleRelations", "AuthorArticleRelations",
                "InterestsArticleRelations","RegionsArticleRelations","RolesArticleRelations", "SupportToArticleRelations",
                "TopicsArticleRelations"
        };

        /// <summary>
        /// Creates a table for each required name that resolves to a model type and skips names
        /// that do not resolve, then runs the insert on a thread-pool thread.
        /// </summary>
        private async Task InitializeDatabaseAsync(SQLiteConnection conn, ArticleRoot articleRootData)
        {
            foreach (var tableName in RequiredTables)
            {
                Type tableType = Type.GetType($"RENVIREL.DataModels.{tableName}");
                if (tableType != null)
                {
                    conn.CreateTable(tableType);
                }
            }
            await Task.Run(() => InsertDataIntoDatabase(conn, articleRootData));
        }
        /// <summary>
        /// Inserts every ArticleRoot property whose value is a list of objects, not just the names
        /// in RequiredTables, with one InsertAll call per list, then runs VACUUM to compact the
        /// file. Errors are logged here and not rethrown.
        /// </summary>
        private async void InsertDataIntoDatabase(SQLiteConnection conn, ArticleRoot articleRootData)
        {
            try
            {
                var articleRootType = typeof(ArticleRoot);
                var articleRootProperties = articleRootType.GetProperties();
                foreach (var property in articleRootProperties)
                {
                    var list = property.GetValue(articleRootData) as IEnumerable<object>;
                    if (list != null)
                    {
                        conn.InsertAll(list.ToList(), true);
                    }
                }

                conn.Execute("VACUUM");
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(InsertDataIntoDatabase));
            }
        }

        /// <summary>
        /// Checks each required name with TableExists and stops at the first missing one.
        /// </summary>
        private bool AllTablesExist(SQLiteConnection conn)
        {
            return RequiredTables.All(table => TableExists(conn, table));
        }

        private bool TableExists(SQLiteConnection conn, string tableName)
        {
            // The name is passed as a query parameter; ExecuteScalar yields null when
            // sqlite_master has no matching table row.
            string sqlQuery = "SELECT name FROM sqlite_master WHERE type='table' AND name=?";
            var result = conn.ExecuteScalar<string>(sqlQuery, tableName);
            return result != null;
        }

        private Dictionary<string, int> GetDatabaseRecordCounts(SQLiteConnection conn)
        {
            // Runs one COUNT(*) query per required table, keyed by table name so the result lines
            // up with GetApiRecordCounts.
            return RequiredTables.ToDictionary(
                table => table,
                table => GetTableCount(conn, table)
            );
        }

        private int GetTableCount(SQLiteConnection conn, string tableName)
        {
            string sqlQuery = $"SELECT COUNT(*) FROM \"{tableName.Replace("\"", "\"\"")}\"";
            return conn.ExecuteScalar<int>(sqlQuery);
        }

        /// <summary>
        /// Keys must match RequiredTables exactly, or GetMismatchedTables cannot pair a stored
        /// count with its payload count.
        /// </summary>
        private Dictionary<string, int> GetApiRecordCounts(ArticleRoot jsonData)
        {
            return new Dictionary<string, int>
            {
        { "Articles",jsonData.Articles.Count },
        { "ArticleToArticleRelations",jsonData.ArticleToArticleRelations.Count  },
        { "AuthorArticleRelations", jsonData.AuthorArticleRelations.Count  },
        { "InterestsArticleRelations", jsonData.InterestsArticleRelations.Count  },
        { "RegionsArticleRelations",jsonData.RegionsArticleRelations.Count },
        { "RolesArticleRelations", jsonData.RolesArticleRelations.Count  },
        { "SupportToArticleRelations",jsonData.SupportToArticleRelations.Count  },      
        { "TopicsArticleRelations", jsonData.TopicsArticleRelations.Count }
            };
        }

        private List<string> GetMismatchedTables(Dictionary<string, int> dbCounts, Dictionary<string, int> apiCounts)
        {
            // Empty payload lists are dropped before comparing, so an empty list never clears a
            // stored table. Example: stored Articles 10 against 12 in the payload is mismatched,
            // while stored Topics 5 against an empty payload list is left alone.
            var filteredApiCounts = apiCounts.Where(pair => pair.Value > 0)
                                             .ToDictionary(pair => pair.Key, pair => pair.Value);

            return dbCounts
                .Where(pair => filteredApiCounts.ContainsKey(pair.Key) && pair.Value != filteredApiCounts[pair.Key])
                .Select(pair => pair.Key)
                .ToList();
        }
    }
}
