/*
 * One asynchronous database initialization step that returns no value.
 */
namespace RENVIREL.Interfaces
{
    public interface ICustomDataService
    {
        Task InitializeDatabaseAsync();
    }
}
