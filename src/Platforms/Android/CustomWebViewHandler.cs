/*
 * Gives Android web views a custom web view client built around this handler.
 */
using Android.Webkit;
using Microsoft.Maui.Handlers;

namespace RENVIREL.Platforms.Android;

public class CustomWebViewHandler : WebViewHandler
{
    protected override global::Android.Webkit.WebViewClient GetWebViewClient()
    {
        return new CustomWebViewClient(this);
    }
}
