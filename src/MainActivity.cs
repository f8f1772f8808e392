/*
 * Declares the Android launcher activity with an empty body, so all behavior comes from
 * MauiAppCompatActivity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using HtmlAgilityPack;
using Java.Lang;
using SQLite;
using Exception = System.Exception;

namespace RENVIREL
{
    /// <summary>
    /// The listed configuration changes don't recreate the activity, and the screen stays in
    /// portrait.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : MauiAppCompatActivity
    {
    }
}
