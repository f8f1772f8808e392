/*
 * Declares a generic asynchronous data-access contract for entity types that are classes with a
 * parameterless constructor. It covers reads of all rows, by key or by predicate expression, plus
 * inserts, updates, deletes, counts, drops and truncates, each returning an int.
 */
using System.Linq.Expressions;

namespace RENVIREL.Interfaces
{
    public interface ICommonRepo
    {
        Task<List<T>> GetAllDataAsync<T>() where T : class, new();
        Task<T?> GetSingleDataAsync<T>(object key) where T : class, new();
        Task<T?> GetFirstOrDefaultAsync<T>(Expression<Func<T, bool>> predicate) where T : class, new();
        Task<List<T>> GetListOfData<T>(Expression<Func<T, bool>> predicate) where T : class, new();
        Task<int> InsertDataAsync<T>(T entity) where T : class, new();
        Task<int> UpdateDataAsync<T>(T data) where T : class, new();
        Task<int> DeleteDataAsync<T>(T data) where T : class, new();
        Task<int> CountDataAsync<T>() where T : class, new();
        Task<int> DropTableAsync<T>() where T : class, new();
        /// <summary>
        /// Unlike the predicate methods, this takes a plain delegate rather than an expression
        /// tree, so the key selector is called as compiled code.
        /// </summary>
        Task<List<T>> GetDistinctAsync<T, TKey>(Func<T, TKey> keySelector) where T : class, new();
        Task<int> TruncateTableAsync<T>() where T : class, new();
    }
}
