namespace RENVIREL.Helper
{
    public class KeyboardHelper
    {
        /// <summary>
        /// Hide Keyboard for android
        /// </summary>
        public static void HideKeyboard()
        {
#if ANDROID
            var inputMethodManager = Android.App.Application.Context.GetSystemService(Android.Content.Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            // Nothing is hidden when no view has focus, since there is no window token to pass.
            if (inputMethodManager != null && activity?.CurrentFocus != null)
            {
                var token = activity.CurrentFocus.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(token, Android.Views.InputMethods.HideSoftInputFlags.None);
            }
#endif
        }
    }
}
