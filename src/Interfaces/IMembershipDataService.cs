/*
 * One asynchronous database validation over a MembershipRoot, returning a bool.
 */
using RENVIREL.DataModels;

namespace RENVIREL.Interfaces
{
    public interface IMembershipDataService
    {
        Task<bool> DatabaseValidation(MembershipRoot rootData);
    }
}
