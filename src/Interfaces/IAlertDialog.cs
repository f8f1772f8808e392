/*
 * Declares an asynchronous alert with a title, a message and one button label.
 */
using System.Threading.Tasks;

namespace RENVIREL.Interfaces
{
    public interface IAlertDialog
    {
        Task ShowAlertAsync(string title, string message, string buttonOk);
    }
}
