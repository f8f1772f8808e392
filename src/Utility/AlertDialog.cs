using RENVIREL.Interfaces;

namespace RENVIREL.Utility
{
    /// <summary>
    /// Shows alerts over the page that is on screen.
    /// </summary>
    public class AlertDialog : IAlertDialog
    {
        public Task ShowAlertAsync(string title, string message, string buttonOk)
        {
            return MainThread.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(title, message, buttonOk));
        }
    }
}
