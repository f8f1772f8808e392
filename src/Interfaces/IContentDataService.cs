/*
 * One asynchronous database validation over a ContentRoot, returning a bool.
 */
using RENVIREL.DataModels;

namespace RENVIREL.Interfaces
{
    public interface IContentDataService
    {
        Task<bool> DatabaseValidation(ContentRoot rootData);
    }
}
