/*
 * Generic data access over one SQLite database for any model class that sqlite-net can map. The
 * constructor opens an asynchronous connection on the path from ISQLiteDb, and every method runs
 * through it, so all callers of this instance share that connection. Predicate queries are
 * translated to SQL by sqlite-net, while GetDistinctAsync loads the whole table and filters it in
 * memory. Tables are not created here, so each T's table must already exist before these methods
 * are used.
 */
using SQLite;
using System.Linq.Expressions;
using RENVIREL.Interfaces;

namespace RENVIREL.Repositories
{
    public class CommonRepo : ICommonRepo
    {
        private readonly SQLiteAsyncConnection _database;

        public CommonRepo(ISQLiteDb sqliteDb)
        {
            var dbPath = sqliteDb.GetDatabasePath();
            // The second argument stores DateTime values as ticks, so any other connection that
            // reads these tables needs the same setting to read the dates back correctly.
            _database = new SQLiteAsyncConnection(dbPath, true);
        }

        public async Task<List<T>> GetAllDataAsync<T>() where T : class, new()
        {
            return await _database.Table<T>().ToListAsync();
        }

        public async Task<List<T>> GetListOfData<T>(Expression<Func<T, bool>> predicate) where T : class, new()
        {
            // The predicate becomes a SQL WHERE clause, so it may only use members and operations
            // that sqlite-net can translate.
            return await _database.Table<T>().Where(predicate).ToListAsync();
        }

        public async Task<T> GetSingleDataAsync<T>(object key) where T : class, new()
        {
            // Looks up by primary key and yields null when no row has that key; the type needs a
            // [PrimaryKey] member, such as Author.AuthorId or Dictionary.Key.
            return await _database.FindAsync<T>(key);
        }

        public async Task<T> GetFirstOrDefaultAsync<T>(Expression<Func<T, bool>> predicate) where T : class, new()
        {
            return await _database.Table<T>().Where(predicate).FirstOrDefaultAsync();
        }

        public async Task<int> InsertDataAsync<T>(T data) where T : class, new()
        {
            // Returns the number of rows added; a duplicate primary key makes the insert throw.
            return await _database.InsertAsync(data);
        }

        public async Task<int> UpdateDataAsync<T>(T data) where T : class, new()
        {
            // Matches the row by its primary key and returns how many rows changed, which is 0
            // when no row has that key.
            return await _database.UpdateAsync(data);
        }

        public async Task<int> DeleteDataAsync<T>(T data) where T : class, new()
        {
            return await _database.DeleteAsync(data);
        }

        public async Task<int> CountDataAsync<T>() where T : class, new()
        {
            return await _database.Table<T>().CountAsync();
        }

        public async Task<int> DropTableAsync<T>() where T : class, new()
        {
            return await _database.DropTableAsync<T>();
        }

        /// <summary>
        /// Example: rows (A,1), (B,2), (A,3) with the letter as key give (A,1) and (B,2); each
        /// group keeps its first row in the order the table returned them.
        /// </summary>
        public async Task<List<T>> GetDistinctAsync<T, TKey>(Func<T, TKey> keySelector) where T : class, new()
        {
            var allItems = await _database.Table<T>().ToListAsync();
            return allItems.GroupBy(keySelector).Select(g => g.First()).ToList();
        }

        public async Task<int> TruncateTableAsync<T>() where T : class, new()
        {
            // The SQL uses the class name as the table name, which matches only tables named after
            // their class; the table itself and its columns remain.
            return await _database.ExecuteAsync("DELETE FROM " + typeof(T).Name);
        }

     }
}
