/*
 * Keeps the local SQLite copy of product, work-circumstance and document data in step with data
 * passed in as a ProductRoot and a list of DocumentRoot. DatabaseValidation is the entry point: it
 * opens one synchronous connection, makes sure the required tables exist through
 * InitializeDatabaseAsync, and writes all rows in one transaction in InsertDataIntoDatabase.
 * GetDatabaseRecordCounts, GetApiRecordCounts and GetMismatchedTables compare per-table row
 * counts, and UpdateMismatchedTablesAsync rewrites only the tables whose counts differ. Both
 * writers roll back and rethrow on failure, and DatabaseValidation logs the error and returns
 * false.
 */
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using SQLite;
using System.Reflection;

namespace RENVIREL.Services
{
    public class ProdDocDataService : IProdDocDataService
    {
        /// <summary>
        /// Supplies the database file path; each validation opens and disposes its own connection
        /// on it instead of keeping one.
        /// </summary>
        private readonly ISQLiteDb _sqliteDb;
        /// <summary>
        /// Receives each caught exception together with the class name and the method name.
        /// </summary>
        private readonly ILogService _errorLog;

        public ProdDocDataService(ISQLiteDb sqliteDb,  ILogService errorLog)
        {
            _sqliteDb = sqliteDb;
            _errorLog = errorLog;
        }


        #region Database Validation
        /// <summary>
        /// Returns true once the data is written and false when anything throws, after logging it;
        /// the writers rethrow, so their failures also end here as false, and a null documentRoot
        /// makes them throw the same way.
        /// </summary>
        public async Task<bool> DatabaseValidation(ProductRoot productRootData, List<DocumentRoot> documentRoot)
        {
            try
            {
                var dbPath = _sqliteDb.GetDatabasePath();
                // The connection lives until the using block ends, so it stays open across the
                // awaits inside it and is closed on every return.
                using (var conn = new SQLiteConnection(dbPath))
                {
                    // No product data at all is a fetch that brought nothing, as an empty root is,
                    // so tables are always created and filled, and the record-count comparison
                    // below is not reached.
                    productRootData ??= new ProductRoot();
                    if(productRootData is not null)
                    {
                        await InitializeDatabaseAsync(conn, productRootData, documentRoot);

                        return true;
                    }

                    var dbRecordCounts = GetDatabaseRecordCounts(conn);
                    var apiRecordCounts = GetApiRecordCounts(productRootData, documentRoot);
                    var mismatchedTables = GetMismatchedTables(dbRecordCounts, apiRecordCounts);

                    if (mismatchedTables.Count > 0)
                    {
                        await UpdateMismatchedTablesAsync(conn, productRootData, documentRoot, mismatchedTables);

                        return true;
                    }

                    return mismatchedTables.Count == 0;

                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(DatabaseValidation));
                return false;
            }
        }

        /// <summary>
        /// CreateTable adds any missing table or column without dropping existing rows. A name that
        /// does not resolve to a type in RENVIREL.DataModels is skipped without notice.
        /// </summary>
        private async Task InitializeDatabaseAsync(SQLiteConnection conn, ProductRoot productRootData, List<DocumentRoot> documentRoot)
        {
            // RequiredTables builds a new list on each access, so this loop works on its own copy
            // of the three names.
            foreach (var table in RequiredTables)
            {
                // Type.GetType with a namespace-qualified name and no assembly name searches only
                // the calling assembly and the core library, so the model classes must live in
                // this assembly.
                var tableType = Type.GetType("RENVIREL.DataModels." + table);
                if (tableType != null)
                {
                    // Unless a model renames its table, the table takes the class name, which is
                    // the string ClearTable and GetTableCount put into their SQL.
                    conn.CreateTable(tableType);
                }
            }

            // The synchronous inserts run on a thread-pool thread, and the await keeps the
            // connection in use until they finish.
            await Task.Run(() => InsertDataIntoDatabase(conn, productRootData, documentRoot));
        }

     
        /// <summary>
        /// All deletes and inserts share one transaction, so a failure restores the previous rows.
        /// The error is logged and rethrown, so the caller reports the failure.
        /// </summary>
        private async Task UpdateMismatchedTablesAsync(SQLiteConnection conn, ProductRoot productRootData, List<DocumentRoot> documentRoot, List<string> mismatchedTables)
        {
            try
            {
                // Work circumstances are written only with their products, so the two tables are
                // cleared and refilled together.
                if (mismatchedTables.Contains("ProductList") || mismatchedTables.Contains("WorkCircumstance")) mismatchedTables = mismatchedTables.Union(new[] { "ProductList", "WorkCircumstance" }).ToList();
                // Example for the union above: a list of WorkCircumstance and Documents becomes
                // WorkCircumstance, Documents, ProductList, since Union keeps the existing order
                // and appends only new names; the transaction starts once the list is settled.
                conn.BeginTransaction();

                foreach (var tableName in mismatchedTables)
                {
                    // Every listed table is emptied before any insert, so rows inserted for one
                    // table are never removed by a later delete for another.
                    ClearTable(conn, tableName);
                }

                Type productRootType = typeof(ProductRoot);
                foreach (var tableName in mismatchedTables)
                {
                    // Table names double as ProductRoot property names; a name with no matching
                    // property is cleared above but not refilled in this loop.
                    var propInfo = productRootType.GetProperty(tableName);
                    if (propInfo != null)
                    {
                        // The cast succeeds only for sequences of reference types; any other
                        // property value gives null and is skipped.
                        var items = propInfo.GetValue(productRootData) as IEnumerable<object>;
                        if (items != null)
                        {
                            var itemList = items.ToList();
                            foreach (var item in itemList)
                            {
                                if (item is ProductList productList)
                                {
                                    // Each work circumstance takes its product's display reference
                                    // before the insert, the value that ties it to its product
                                    // row.
                                    foreach (var workCircumstance in productList.WorkCircumstances)
                                    {
                                        workCircumstance.DisplayReference = productList.displayReference;
                                    }

                                    // The product's work circumstances go in as one batch inside
                                    // the outer transaction, so a later failure also undoes them.
                                    conn.InsertAll(productList.WorkCircumstances.Cast<object>().ToList(), true);
                                }
                            }

                            // The product rows themselves follow their work circumstances, all in
                            // one InsertAll call.
                            conn.InsertAll(itemList, true);
                        }
                    }
                }

                // Documents are written on every call here, whichever tables were found to
                // mismatch, so a stored statement is replaced.
                var documentPropInfos = typeof(DocumentRoot).GetProperties();
                foreach (var docRoot in documentRoot)
                {
                    foreach (var docPropInfo in documentPropInfos)
                    {
                        // Every property of type Documents on each root is written, not only one
                        // named Documents.
                        if (docPropInfo.PropertyType == typeof(Documents))
                        {
                            var documents = (Documents)docPropInfo.GetValue(docRoot);
                            if (documents != null)
                            {
                                // InsertOrReplace overwrites a stored row with the same primary
                                // key instead of failing on it.
                                conn.InsertOrReplace(documents);
                            }
                        }
                    }
                }

                // Commit makes all the deletes and inserts visible together; before it, a failure
                // leaves the previous rows in place.
                conn.Commit();
            }
            catch (Exception ex)
            {
                conn.Rollback();
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(UpdateMismatchedTablesAsync));
                throw;
            }
        }

        // Insert data into SQLite database
        private void InsertDataIntoDatabase(SQLiteConnection conn, ProductRoot productRootData, List<DocumentRoot> documentRoot)
        {
            try
            {
                // One transaction covers the clears and every insert, so a throw anywhere leaves
                // the tables as they were before the call.
                conn.BeginTransaction();
                // A successful fetch replaces the stored products and their work circumstances; a
                // failed one (an empty root) keeps them.
                if (productRootData.Successful) { ClearTable(conn, "ProductList"); ClearTable(conn, "WorkCircumstance"); }

                // Get all properties of productRootData
                var propertyInfos = typeof(ProductRoot).GetProperties();

                // Every public property of ProductRoot is visited, and only those whose value
                // casts to a sequence of objects are written.
                foreach (var propInfo in propertyInfos)
                {
                    var items = propInfo.GetValue(productRootData) as IEnumerable<object>;

                    if (items != null)
                    {
                        var itemList = items.ToList();

                        foreach (var item in itemList)
                        {
                            if (item is ProductList productList)
                            {
                                // Set DisplayReference for each WorkCircumstance in the list
                                foreach (var workCircumstance in productList.WorkCircumstances)
                                {
                                    workCircumstance.DisplayReference = productList.displayReference;
                                }

                                // Insert WorkCircumstance items
                                foreach (var workCircumstance in productList.WorkCircumstances)
                                {
                                    // The lookup runs before any product of this call is inserted,
                                    // so after the clear above every work circumstance is written,
                                    // while a product kept from an earlier fetch causes its work
                                    // circumstances to be skipped.
                                    var parentProduct = conn.Table<ProductList>().FirstOrDefault(x => x.displayReference == workCircumstance.DisplayReference);

                                    if (parentProduct is null)
                                        conn.Insert(workCircumstance);
                                }
                            }
                        }

                        foreach (var item in itemList)
                        {
                            // Keeps one product row per display reference: an item whose reference
                            // is already stored, even one inserted earlier in this loop, is not
                            // inserted again, so references A, B, A give rows for the first A and
                            // for B.
                            var productData = conn.Table<ProductList>().FirstOrDefault(x => x.displayReference == ((ProductList)item).displayReference);

                            if (productData is null)
                                conn.Insert(item);
                        }
                    }
                }

                // Insert document data
                foreach (var docRoot in documentRoot)
                {
                    if (docRoot.Documents != null)
                    {


                        // Check if the record with the same Reference already exists
                        var existingRecord = conn.Table<Documents>().FirstOrDefault(x => x.DisplayReference == docRoot.Documents.DisplayReference);
                        // DisplayReference decides between insert and update, so each reference
                        // keeps one document row.
                        if (existingRecord == null)
                        {
                            conn.Insert(docRoot.Documents);
                            // Reading the row back confirms the insert before Successful is set on
                            // the root; otherwise the flag is left as it was.
                            var rowexists = conn.Table<Documents>().FirstOrDefault(x => x.DisplayReference == docRoot.Documents.DisplayReference);
                            if (rowexists != null)
                            {
                                docRoot.Successful = true;
                            }
                            else
                            {
                                Console.WriteLine($"Insert failed for Reference: {docRoot.Documents.DisplayReference}");
                            }

                        }
                        else
                        {
                            // The statement just fetched replaces the stored one.
                            conn.Update(docRoot.Documents);
                        }
                    }
                    else
                    {
                        Console.WriteLine("docRoot.Documents is null");
                    }
                }

                conn.Commit();
                // VACUUM rebuilds the file to give back space freed by the deletes, and SQLite
                // refuses to run it inside a transaction, so it comes after Commit.
                conn.Execute("VACUUM");
            }
            catch (Exception ex)
            {
                conn.Rollback();
                // The method is synchronous, so the log write is waited on before rethrowing.
                _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(InsertDataIntoDatabase)).Wait();
                throw;
            }
        }

        /// <summary>
        /// Deletes every row but keeps the table and its columns; the name goes straight into the
        /// SQL text, so it must be one of the known table names.
        /// </summary>
        private void ClearTable(SQLiteConnection conn, string tableName)
        {
            string sql = $"DELETE FROM {tableName}";
            conn.Execute(sql);
        }

        /// <summary>
        /// The three tables this service creates, counts and compares; each access builds a new
        /// list.
        /// </summary>
        public List<string> RequiredTables => new() { "ProductList", "WorkCircumstance", "Documents" };

        /// <summary>
        /// True only when each required table has an entry in sqlite_master.
        /// </summary>
        private bool AllTablesExist(SQLiteConnection conn)
        {
            return RequiredTables.All(table => TableExists(conn, table));
        }

        private bool TableExists(SQLiteConnection conn, string tableName)
        {
            string sql = "SELECT name FROM sqlite_master WHERE type='table' AND name=?";
            // ExecuteScalar gives null when the query finds no row, so a missing table reads as
            // false; the name goes in as a parameter, not as SQL text.
            return conn.ExecuteScalar<string>(sql, tableName) != null;
        }

        private Dictionary<string, int> GetDatabaseRecordCounts(SQLiteConnection conn)
        {
            // Keys are the required table names, the same three that GetApiRecordCounts uses, so
            // the two dictionaries can be matched key by key.
            return RequiredTables.ToDictionary(table => table, table => GetTableCount(conn, table));
        }

        private int GetTableCount(SQLiteConnection conn, string tableName)
        {
            string sql = $"SELECT COUNT(*) FROM {tableName}";
            // COUNT(*) needs the table, so this throws when the table does not exist.
            return conn.ExecuteScalar<int>(sql);
        }

        /// <summary>
        /// Example: two products with three and one work circumstances and four document roots give
        /// ProductList 2, WorkCircumstance 4 and Documents 4; Documents counts roots, including any
        /// whose Documents is null.
        /// </summary>
        private Dictionary<string, int> GetApiRecordCounts(ProductRoot jsonData, List<DocumentRoot> documentRoot)
        {
            return new Dictionary<string, int>
            {
                { "ProductList", jsonData.ProductList.Count },
                { "WorkCircumstance", jsonData.ProductList.Sum(hs => hs.WorkCircumstances.Count) },
                { "Documents", documentRoot.Count }
            };
        }

        private List<string> GetMismatchedTables(Dictionary<string, int> dbCounts, Dictionary<string, int> apiCounts)
        {
            // Example: database counts 2, 5, 4 against fetched counts 2, 4, 4 give a list holding
            // only WorkCircumstance; a key missing from apiCounts would throw
            // KeyNotFoundException.
            return dbCounts.Where(pair => pair.Value != apiCounts[pair.Key]).Select(pair => pair.Key).ToList();
        }

        #endregion
    }
}
