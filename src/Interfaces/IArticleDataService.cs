/*
 * Declares one asynchronous method that takes an ArticleRoot and yields a boolean.
 */
using RENVIREL.DataModels;

namespace RENVIREL.Interfaces;

public interface IArticleDataService
{
    Task<bool> DatabaseValidation(ArticleRoot rootData);
}
