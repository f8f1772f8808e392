/*
 * One asynchronous database validation over a GooglePassRoot, returning a bool.
 */
using RENVIREL.DataModels;

namespace RENVIREL.Interfaces
{
    public interface IGooglePassDataService
    {
        Task<bool> DatabaseValidation(GooglePassRoot googlePassRootData);
    }
}
