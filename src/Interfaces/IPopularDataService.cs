/*
 * One asynchronous database validation over a PopularRoot, returning a bool.
 */
using RENVIREL.DataModels;

namespace RENVIREL.Interfaces
{
    public interface IPopularDataService
    {
        Task<bool> DatabaseValidation(PopularRoot popularRootData);
    }
}
