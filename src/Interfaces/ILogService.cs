/*
 * Records an exception with a file name; CallerMemberName fills in the calling method's name by
 * default.
 */
using System.Runtime.CompilerServices;

namespace RENVIREL.Interfaces
{
    public interface ILogService
    {
        Task InsertErrorLogAsync(Exception ex, string fileName, [CallerMemberName] string methodName = "");
    }
}
