/*
 * Creates the tables for user-side and temporary data, such as favourites, settings, sort and
 * filter items, login records and search scratch data, in the shared database file. Each
 * sqlite-net CreateTable call creates its table only when it is absent, so the method can run on
 * every start without losing stored rows.
 */
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Resources.Strings;
using SQLite;

namespace RENVIREL.Services
{
    public class CustomDataService : ICustomDataService
    {
        private readonly ISQLiteDb _sqliteDb;
        private readonly ILogService _errorLog;
        public CustomDataService(ISQLiteDb sqliteDb, ILogService errorLog)
        {
            _sqliteDb = sqliteDb;
            _errorLog = errorLog;
        }

        /// <summary>
        /// Errors are logged and not rethrown, so a failed table creation leaves the later tables
        /// in the list uncreated and the caller still sees a completed task.
        /// </summary>
        public async Task InitializeDatabaseAsync()
        {
            try
            {
                using (var conn = new SQLiteConnection(_sqliteDb.GetDatabasePath()))
                {
                    conn.CreateTable<FavArticles>();
                    conn.CreateTable<ManageSettingsItems>();
                    conn.CreateTable<ManageTopicsItems>();
                    conn.CreateTable<NewsTopicsItems>();
                    conn.CreateTable<NewsInterests>();
                    conn.CreateTable<ProductList>();
                    conn.CreateTable<WorkCircumstance>();
                    conn.CreateTable<Documents>();
                    conn.CreateTable<MembershipCardInfo>();
                    conn.CreateTable<TempSortFilterItems>();
                    conn.CreateTable<SortFilterItem>();
                    conn.CreateTable<LoginRoot>();
                    conn.CreateTable<GooglePassRoot>();
                    conn.CreateTable<TempSearchViewallItem>();
                    conn.CreateTable<TempArticleTypename>();
                    conn.CreateTable<Popular>();
                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(InitializeDatabaseAsync));
            }
            await Task.CompletedTask;
        }
    }
}
