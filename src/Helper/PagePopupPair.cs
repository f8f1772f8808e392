/*
 * Pairs a target page name with a toolkit Popup instance, both given at construction.
 */
using CommunityToolkit.Maui.Views;

namespace RENVIREL.Helper;
public class PagePopupPair
{
    public string TargetPage { get; set; }
    public Popup PopupInstance { get; set; }

    public PagePopupPair(string targetPage, Popup popup)
    {
        TargetPage = targetPage;
        PopupInstance = popup;
    }
}
