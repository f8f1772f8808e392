/*
 * Keeps the local SQLite tables for app content (authors, menus, hints, images, topics and more)
 * in step with a ContentRoot payload. DatabaseValidation builds and fills every table on a first
 * run. Otherwise it compares stored row counts with payload list sizes and reloads only the tables
 * that differ. Hint and menu item rows are written from inside their parent HintSections and
 * MenuSections objects, each stamped with its section's key, and their expected counts are summed
 * over the sections. The reload and first-fill steps roll back their transaction, log and rethrow
 * on failure, so DatabaseValidation returns false.
 */
using SQLite;
using RENVIREL.DataModels;
using System.Reflection;
using RENVIREL.Resources.Strings;
using RENVIREL.Interfaces;


namespace RENVIREL.Services
{
    public class ContentDataService : IContentDataService
    {
        private readonly ISQLiteDb _sqliteDb;
        private readonly ILogService _errorLog;
        public ContentDataService(ISQLiteDb sqliteDb, ILogService errorLog)
        {
            _sqliteDb = sqliteDb;
            _errorLog = errorLog;
        }

        /// <summary>
        /// Returns true after a first build or a successful reload, true when counts already match,
        /// and false when any step throws.
        /// </summary>
        public async Task<bool> DatabaseValidation(ContentRoot contentRootData)
        {
            try
            {
                string dbPath = _sqliteDb.GetDatabasePath();
                using (var conn = new SQLiteConnection(dbPath))
                {
                    // On a first run the file may be missing, because opening the connection
                    // creates it. A table missing next to stored ones (one added since) is created
                    // empty instead, and the count comparison below fills it without inserting the
                    // other tables' rows again.
                    if (!File.Exists(dbPath) || !RequiredTables.Any(table => TableExists(conn, table)))
                    {
                        // Table creation and the full insert both finish before true is returned,
                        // since the insert task is awaited and rethrows on failure.
                        await InitializeDatabaseAsync(conn, contentRootData);
                        return true;
                    }
                    // Names resolve to RENVIREL.DataModels types by the same naming rule as the
                    // table list.
                    foreach (var tableName in RequiredTables.Where(table => !TableExists(conn, table)))
                        conn.CreateTable(Type.GetType($"RENVIREL.DataModels.{tableName}"));
                    var dbCounts = GetDatabaseRecordCounts(conn);
                    // A null list on ContentRoot, or a null HintItems or MenuItems list on any
                    // section, throws here and ends in the catch with false.
                    var apiCounts = GetApiRecordCounts(contentRootData);

                    var mismatchedTables = GetMismatchedTables(dbCounts, apiCounts);
                    if (mismatchedTables.Count > 0)
                    {
                        await UpdateMismatchedTablesAsync(conn, contentRootData, mismatchedTables);
                        // Unlike the article service, a reload also returns true here; a failed
                        // one ends in the catch below with false.
                        return true;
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
                // Also receives the exceptions rethrown by the reload and first-fill methods, so
                // those are logged once there and once here.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(DatabaseValidation));
                return false;
            }
        }

        /// <summary>
        /// Creates each required table whose name resolves to a model type and skips any that do
        /// not. It then runs the synchronous insert on a thread-pool thread and awaits it, so its
        /// exceptions surface here.
        /// </summary>
        private async Task InitializeDatabaseAsync(SQLiteConnection conn, ContentRoot contentRootData)
        {
            foreach (var tableName in RequiredTables)
            {
                Type tableType = Type.GetType($"RENVIREL.DataModels.{tableName}");
                if (tableType != null)
                {
                    conn.CreateTable(tableType);
                }
            }

            await Task.Run(() => InsertDataIntoDatabase(conn, contentRootData));
        }

        /// <summary>
        /// Clears all affected tables before refilling any of them, inside one transaction, so a
        /// failure undoes both steps; the exception is then rethrown.
        /// </summary>
        private async Task UpdateMismatchedTablesAsync(SQLiteConnection conn, ContentRoot contentRootData, List<string> mismatchedTables)
        {
            try
            {
                // Items are written only with their sections, so a section table and its item table
                // are cleared and refilled together.
                foreach (var (section, items) in new[] { ("HintSections", "HintItems"), ("MenuSections", "MenuItems") })
                    if (mismatchedTables.Contains(section) || mismatchedTables.Contains(items)) mismatchedTables = mismatchedTables.Union(new[] { section, items }).ToList();
                // For example, a mismatch only on MenuItems becomes MenuItems plus MenuSections;
                // both are cleared, and the menu items come back through the MenuSections rows
                // below.
                conn.BeginTransaction();
                foreach (var tableName in mismatchedTables)
                {
                    ClearTable(conn, tableName);
                }
                var contentRootType = typeof(ContentRoot);
                foreach (var tableName in mismatchedTables)
                {
                    // Looks up the ContentRoot property named like the table; a name with no such
                    // property stays cleared unless its rows come back through a section.
                    var property = contentRootType.GetProperty(tableName);
                    if (property != null)
                    {
                        var dataSource = property.GetValue(contentRootData) as IEnumerable<object>;
                        if (dataSource != null)
                        {
                            var items = dataSource.ToList();
                            conn.InsertAll(items, true);

                            // Only HintSections and MenuSections rows carry child items; rows of
                            // every other type pass through this loop without effect.
                            foreach (var item in items)
                            {
                                if (item is HintSections section)
                                {
                                    // Hint items are inserted one at a time after their
                                    // HintSectionKey is set from the section.
                                    foreach (var hintItem in section.HintItems)
                                    {
                                        hintItem.HintSectionKey = section.Key;
                                        conn.Insert(hintItem);
                                    }
                                }
                                if (item is MenuSections menusec)
                                {
                                    // Menu items get both the section's Key and Value before the
                                    // whole list is inserted in one call.
                                    foreach (var menuItem in menusec.MenuItems)
                                    {
                                        menuItem.MenuSectionKey = menusec.Key;
                                        menuItem.MenuSectionValue = menusec.Value;
                                    }
                                    conn.InsertAll(menusec.MenuItems.Cast<object>().ToList(), true);
                                }
                            }
                        }
                    }
                }
                conn.Commit();
            }
            catch (Exception ex)
            {
                conn.Rollback();
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(UpdateMismatchedTablesAsync));
                throw;
            }
        }

        /// <summary>
        /// Synchronous so that Task.Run can run it off the calling thread. It inserts every
        /// list-valued ContentRoot property, plus the section children, in one transaction.
        /// </summary>
        private void InsertDataIntoDatabase(SQLiteConnection conn, ContentRoot contentRootData)
        {
            try
            {
                conn.BeginTransaction();
                var contentRootType = typeof(ContentRoot);
                var contentRootProperties = contentRootType.GetProperties();

                foreach (var property in contentRootProperties)
                {
                    var list = property.GetValue(contentRootData) as IEnumerable<object>;
                    if (list != null)
                    {
                        var items = list.ToList();
                        conn.InsertAll(items, true);

                        foreach (var item in items)
                        {
                            if (item is HintSections section)
                            {
                                foreach (var hintItem in section.HintItems)
                                {
                                    hintItem.HintSectionKey = section.Key;
                                    conn.Insert(hintItem);
                                }
                            }
                            if (item is MenuSections menusec)
                            {
                                foreach (var menuItem in menusec.MenuItems)
                                {
                                    menuItem.MenuSectionKey = menusec.Key;
                                    menuItem.MenuSectionValue = menusec.Value;
                                }
                                conn.InsertAll(menusec.MenuItems.Cast<object>().ToList(), true);
                            }
                        }
                    }
                }
                conn.Commit();
                // VACUUM runs after Commit because SQLite does not vacuum while a transaction is
                // open.
                conn.Execute("VACUUM");

            }
            catch (Exception ex)
            {
                conn.Rollback();
                // Wait blocks on the log write because this method cannot await; the rethrow then
                // reaches InitializeDatabaseAsync through the awaited Task.Run.
                _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(InsertDataIntoDatabase)).Wait();
                throw;
            }
        }

        private void ClearTable(SQLiteConnection conn, string tableName)
        {
            // Doubling any double quote before wrapping the name keeps it a single quoted SQLite
            // identifier.
            string query = $"DELETE FROM \"{tableName.Replace("\"", "\"\"")}\"";
            conn.Execute(query);
        }

        /// <summary>
        /// Built anew on every access. Each name must match a type in RENVIREL.DataModels, while
        /// HintItems and MenuItems are counted and filled through their sections.
        /// </summary>
        public List<string> RequiredTables => new List<string>
        {
            "ContactActions", "Content", "Authors", "Dictionaries", "GettingStarted",
            "HintSections", "HintItems", "Images", "Interests", "MenuItems",
            "MenuSections", "Regions", "Roles", "SocialMediaItems", "Support", "Topics",
        };

        private bool AllTablesExist(SQLiteConnection conn)
        {
            return RequiredTables.All(table => TableExists(conn, table));
        }

        private bool TableExists(SQLiteConnection conn, string tableName)
        {
            string query = "SELECT name FROM sqlite_master WHERE type='table' AND name=?";
            // The name is passed as a query parameter; a null scalar means sqlite_master has no
            // such table.
            var result = conn.ExecuteScalar<string>(query, tableName);
            return result != null;
        }

        private Dictionary<string, int> GetDatabaseRecordCounts(SQLiteConnection conn)
        {
            // Runs one COUNT(*) per required table, keyed by name to line up with
            // GetApiRecordCounts.
            return RequiredTables.ToDictionary(
                table => table,
                table => GetTableCount(conn, table)
            );
        }

        private int GetTableCount(SQLiteConnection conn, string tableName)
        {
            string query = $"SELECT COUNT(*) FROM \"{tableName.Replace("\"", "\"\"")}\"";
            return conn.ExecuteScalar<int>(query);
        }

        /// <summary>
        /// HintItems and MenuItems are totals across sections: three hint sections with 2, 0 and 4
        /// items give 6.
        /// </summary>
        private Dictionary<string, int> GetApiRecordCounts(ContentRoot jsonData)
        {
            return new Dictionary<string, int>
            {
        { "ContactActions", jsonData.ContactActions.Count },
        { "Authors", jsonData.Authors.Count },
        { "Dictionaries", jsonData.Dictionaries.Count },
        { "GettingStarted", jsonData.GettingStarted.Count },
        { "HintSections", jsonData.HintSections.Count },
        { "HintItems", jsonData.HintSections.Sum(hs => hs.HintItems.Count) },
        { "Images", jsonData.Images.Count },
        { "Interests", jsonData.Interests.Count },
        { "MenuSections", jsonData.MenuSections.Count },
        { "MenuItems", jsonData.MenuSections.Sum(ms => ms.MenuItems.Count) },
        { "Regions", jsonData.Regions.Count },
        { "Roles", jsonData.Roles.Count },
        { "SocialMediaItems", jsonData.SocialMediaItems.Count },
        { "Support", jsonData.Support.Count },
        { "Topics", jsonData.Topics.Count }
        ,{ "Content", jsonData.Content.Count }
            };
        }

        private List<string> GetMismatchedTables(Dictionary<string, int> dbCounts, Dictionary<string, int> apiCounts)
        {
            // Empty payload lists are dropped first, so a table whose payload list is empty is
            // never reloaded. With HintItems totalling 6 against 5 stored, HintItems is returned,
            // and the reload widens it to its section table as well.
            var filteredApiCounts = apiCounts.Where(pair => pair.Value > 0)
                                             .ToDictionary(pair => pair.Key, pair => pair.Value);

            return dbCounts
                .Where(pair => filteredApiCounts.ContainsKey(pair.Key) && pair.Value != filteredApiCounts[pair.Key])
                .Select(pair => pair.Key)
                .ToList();
        }
    }
}
