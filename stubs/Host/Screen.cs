// Stands in for the phone's screen and touch input: draws the page (or the popup or alert on top) as
// text with a number on each thing that can be tapped, and delivers taps, typing, swipes and back.
using System.Collections;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using CommunityToolkit.Maui.Views;

namespace PhoneHost;

public sealed partial class HostSession
{
    /// <summary>Something numbered on the last screen: an element, or a list item (Item) of a list (Element).</summary>
    record Target(Element Element, object Item = null);

    List<Target> _targets = new();
    StringBuilder _sb;
    readonly ConditionalWeakTable<ItemsView, Dictionary<(object, DataTemplate), View>> _itemViews = new();
    const string Menu = "menu";

    Page TopPage()
    {
        Page p = Window?.Page;
        while (true)
        {
            var modal = p?.Navigation.ModalStack;
            if (modal?.Count > 0 && modal[^1] != null) p = modal[^1];
            else if (p is Shell s && s.CurrentPage != null) p = s.CurrentPage;
            else if (p is NavigationPage n && n.CurrentPage != null) p = n.CurrentPage;
            else if (p is FlyoutPage f) p = f.Detail;
            else return p;
        }
    }

    string RenderScreen()
    {
        _sb = new StringBuilder();
        _targets = new List<Target>();
        var page = TopPage();
        var name = page?.GetType().Name ?? "(no page)";
        var popup = Popup.OpenPopups.LastOrDefault();
        if (Alerts.Count > 0)
        {
            var a = Alerts[0];
            Line(0, $"== {a.Kind}: {a.Title} == (over {(popup != null ? popup.GetType().Name : name)})");
            if (!string.IsNullOrEmpty(a.Message)) Line(1, a.Message);
            if (a.Kind == "prompt") Line(1, $"(text: {a.InitialValue ?? a.Placeholder ?? ""})");
            foreach (var b in a.Buttons.Prepend(a.Destruction).Where(b => b != null)) Line(1, $"<{b}>");
            if (a.Accept != null) Line(1, $"<accept> {a.Accept}");
            if (a.Cancel != null) Line(1, $"<cancel> {a.Cancel}");
            Line(1, "(type: answer accept|cancel|<text>)");
        }
        else if (popup != null)
        {
            Line(0, $"== popup {popup.GetType().Name} == (over {name})");
            Walk(popup.Content, 1);
        }
        else if (Shell?.FlyoutIsPresented == true || Window.Page is FlyoutPage { IsPresented: true })
        {
            Line(0, $"== menu == (over {name}; back closes it)");
            var menu = Window.Page is FlyoutPage f ? f.Flyout : Shell.FlyoutContent;
            Walk(menu is ContentPage cp ? cp.Content : menu as Element, 1);
        }
        else if (page != null)
        {
            var route = Shell != null ? $" ({Shell.CurrentState?.Location})" : "";
            Line(0, $"== {name}{(string.IsNullOrEmpty(page.Title) ? "" : $" \"{page.Title}\"")}{route} ==");
            if (HasMenu(page)) Line(1, $"{N(page, Menu)}(menu)");
            if (page is ContentPage c) Walk(c.Content, 1);
        }
        return _sb.ToString().TrimEnd();
    }

    bool HasMenu(Page page) => Window.Page is FlyoutPage || Shell?.FlyoutContent != null
        && (page.IsSet(Shell.FlyoutBehaviorProperty) ? Shell.GetFlyoutBehavior(page) : Shell.FlyoutBehavior) == FlyoutBehavior.Flyout;

    void OpenMenu(bool open)
    {
        if (Window.Page is FlyoutPage f) f.IsPresented = open;
        else Shell.FlyoutIsPresented = open;
    }

    /// <summary>Numbers a tappable thing: "[n] ".</summary>
    string N(Element e, object item = null) { _targets.Add(new Target(e, item)); return $"[{_targets.Count}] "; }
    void Line(int depth, string text) => _sb.Append(' ', depth * 2).AppendLine(text);

    /// <summary>
    /// Only a TapGestureRecognizer makes a view tappable here. Views with only pan, swipe or
    /// pointer recognizers get no number and can't be touched.
    /// </summary>
    static bool Tappable(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

    static string Source(ImageSource s) => s switch
    {
        FileImageSource f => f.File,
        UriImageSource u => u.Uri?.ToString(),
        null => null,
        _ => $"({s.GetType().Name})",
    };

    static string LabelText(Label l) =>
        l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;

    static string HtmlText(string html)
    {
        html = Regex.Replace(html ?? "", @"<(script|style)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        html = Regex.Replace(html, @"<(br|/p|/div|/h\d|/li)[^>]*>", "\n", RegexOptions.IgnoreCase);
        var text = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", ""));
        return string.Join(" / ", text.Split('\n').Select(t => Regex.Replace(t, @"\s+", " ").Trim()).Where(t => t.Length > 0));
    }

    void Walk(Element e, int depth)
    {
        if (e == null || e is VisualElement { IsVisible: false }) return;
        var tap = e is View v && Tappable(v) ? N(e) : "";
        var off = e is VisualElement { IsEnabled: false } ? " (disabled)" : "";
        switch (e)
        {
            case Label l:
                var text = LabelText(l);
                if (!string.IsNullOrWhiteSpace(text) || tap != "") Line(depth, $"{tap}{(string.IsNullOrWhiteSpace(text) ? "(Label)" : text)}{off}");
                return;
            case Button b:
                Line(depth, $"{N(b)}Button: {(string.IsNullOrEmpty(b.Text) ? Source(b.ImageSource) : b.Text)}{off}");
                return;
            case ImageButton ib:
                Line(depth, $"{N(ib)}ImageButton: {Source(ib.Source)}{off}");
                return;
            case InputView iv:
                var shown = string.IsNullOrEmpty(iv.Text) ? $"({(string.IsNullOrEmpty(iv.Placeholder) ? "empty" : iv.Placeholder)})" : iv is Entry { IsPassword: true } ? new string('*', iv.Text.Length) : iv.Text;
                Line(depth, $"{N(iv)}{iv.GetType().Name}: {shown}{off}");
                return;
            case Image img:
                if (img.Source != null || tap != "") Line(depth, $"{tap}Image: {Source(img.Source)}");
                return;
            case WebView w:
                Line(depth, $"{tap}WebView: {(w.Source is UrlWebViewSource u ? u.Url : w.Source is HtmlWebViewSource h ? HtmlText(h.Html) : "")}");
                if (w.Source is HtmlWebViewSource page)                 // the page's links, each tappable
                    foreach (Match m in Regex.Matches(page.Html ?? "", "<a\\s[^>]*href=\"([^\"]+)\"[^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                        Line(depth + 1, $"{N(w, m.Groups[1].Value)}link: {HtmlText(m.Groups[2].Value)} ({m.Groups[1].Value})");
                return;
            case Maui.PDFView.PdfView pdf:
                Line(depth, $"{tap}PdfView: {pdf.Uri}");
                return;
            case ActivityIndicator ai:
                if (ai.IsRunning) Line(depth, "(busy...)");
                return;
            case ItemsView items:
                WalkItems(items, depth);
                return;
            case SwipeView sv:
                foreach (var si in new[] { sv.LeftItems, sv.RightItems, sv.TopItems, sv.BottomItems }.Where(x => x != null).SelectMany(x => x).OfType<SwipeItem>())
                    Line(depth, $"{N(si)}(swipe) {si.Text}");
                break;
        }
        if (tap != "") Line(depth++, $"{tap}({e.GetType().Name}){off}");
        foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>()) Walk(child, depth);
    }

    /// <summary>
    /// Builds and walks a view for every item in ItemsSource, unlike a phone's CollectionView,
    /// which creates views only for the rows on screen. Views are kept per item and template
    /// between renders, so state held in a view survives from one screen to the next.
    /// </summary>
    void WalkItems(ItemsView iv, int depth)
    {
        var items = iv.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
        var old = _itemViews.GetOrCreateValue(iv);
        var now = new Dictionary<(object, DataTemplate), View>();
        void Item(object item, DataTemplate tpl, int d, bool selectable)
        {
            if (tpl is DataTemplateSelector sel) tpl = sel.SelectTemplate(item, iv);
            View view;
            if (tpl == null) view = new Label { Text = item?.ToString() };
            else if (!old.TryGetValue((item, tpl), out view) && !now.TryGetValue((item, tpl), out view))
            {
                var content = tpl.CreateContent();
                view = content as View ?? (content as ViewCell)?.View;
                view.BindingContext = item;
                view.Parent = iv;                                  // ancestor bindings need it
            }
            if (tpl != null) now[(item, tpl)] = view;
            if (selectable)
            {
                var picked = iv is SelectableItemsView s && (Equals(s.SelectedItem, item) || s.SelectedItems?.Contains(item) == true);
                Line(d++, $"{N(iv, item ?? "")}(item{(picked ? ", selected" : "")})");
            }
            Walk(view, d);
        }
        if (iv is CarouselView cv)
        {
            var pos = Math.Clamp(cv.Position, 0, Math.Max(0, items.Count - 1));
            Line(depth, $"{N(cv)}Carousel: item {(items.Count == 0 ? 0 : pos + 1)} of {items.Count} (swipe {_targets.Count} next|prev)");
            if (items.Count > 0) Item(items[pos], cv.ItemTemplate, depth + 1, false);
        }
        else
        {
            var selectable = iv is SelectableItemsView { SelectionMode: not SelectionMode.None };
            Line(depth, $"{iv.GetType().Name} ({items.Count} items):");
            if (iv is GroupableItemsView { IsGrouped: true } g)
                foreach (var group in items)
                {
                    if (g.GroupHeaderTemplate != null) Item(group, g.GroupHeaderTemplate, depth + 1, false);
                    foreach (var item in (group as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                        Item(item, iv.ItemTemplate, depth + 2, selectable);
                }
            else foreach (var item in items) Item(item, iv.ItemTemplate, depth + 1, selectable);
        }
        _itemViews.AddOrUpdate(iv, now);
    }

    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);

    string Execute(string line)
    {
        var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return null;
        var cmd = parts[0].ToLowerInvariant();
        if (cmd is "screen" or "quit") return null;
        if (cmd == "online" || cmd == "offline") { DeviceServices.Online = cmd == "online"; return $"(phone is {cmd})"; }
        if (cmd == "answer") return Answer(line.Length > 7 ? line[7..] : "");
        if (Alerts.Count > 0) return "(an alert is open: answer it first)";
        if (cmd == "back") return Back();
        if (cmd is not ("tap" or "type" or "swipe")) return $"(unknown command: {line})";
        if (parts.Length < 2 || !int.TryParse(parts[1], out var n) || n < 1 || n > _targets.Count) return $"(no item {(parts.Length > 1 ? parts[1] : "")} on the screen)";
        var t = _targets[n - 1];
        if (t.Element is VisualElement { IsEnabled: false }) return $"(item {n} is disabled)";
        var arg = parts.Length > 2 ? parts[2] : "";
        return cmd switch
        {
            "tap" => Tap(t),
            "type" when t.Element is InputView input => Set(() => input.Text = arg),
            "swipe" when t.Element is CarouselView cv => Swipe(cv, arg),
            _ => $"(can't {cmd} item {n})",
        };
    }

    static string Set(Action a) { a(); return null; }

    string Tap(Target t)
    {
        switch (t.Element)
        {
            case Page when Equals(t.Item, Menu): OpenMenu(true); break;
            case SelectableItemsView s when t.Item != null:
                if (s.SelectionMode == SelectionMode.Multiple)
                {
                    var list = s.SelectedItems?.ToList() ?? new List<object>();
                    if (!list.Remove(t.Item)) list.Add(t.Item);
                    s.SelectedItems = list;
                }
                else s.SelectedItem = t.Item;
                break;
            case Button b: b.SendClicked(); break;
            case ImageButton ib: ib.SendClicked(); break;
            // Tapping an Entry raises Completed, as the return key does on a phone, instead of
            // focusing it and opening the keyboard. Text comes only from the type command, which
            // sets the whole string in one step rather than one key at a time.
            case Entry en: en.SendCompleted(); break;
            case WebView w when t.Item is string url:                   // a link in the page: the WebView asks the app first
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, w.Source, url);
                ((IWebViewController)w).SendNavigating(args);
                if (!args.Cancel) w.Source = new UrlWebViewSource { Url = url };
                break;
            case SwipeItem si: ((Microsoft.Maui.ISwipeItem)si).OnInvoked(); break;
            case View v when Tappable(v):
                foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) SendTapped.Invoke(g, new object[] { v, null });
                break;
            default: return "(nothing happens)";
        }
        return null;
    }

    static string Swipe(CarouselView cv, string dir)
    {
        var count = cv.ItemsSource?.Cast<object>().Count() ?? 0;
        if (count == 0 || dir is not ("next" or "prev")) return "(swipe N next|prev)";
        var pos = cv.Position + (dir == "next" ? 1 : -1);
        pos = cv.Loop ? (pos + count) % count : Math.Clamp(pos, 0, count - 1);
        // The position jumps straight to the new item with no scrolling in between. With Loop on
        // it wraps around: next from the last of 5 items gives (4 + 1 + 5) % 5 = 0.
        cv.Position = pos;
        var item = cv.ItemsSource.Cast<object>().ElementAt(pos);
        if (!Equals(cv.CurrentItem, item)) cv.CurrentItem = item;
        return null;
    }

    string Back()
    {
        var popup = Popup.OpenPopups.LastOrDefault();
        if (popup != null)
        {
            if (!popup.CanBeDismissedByTappingOutsideOfPopup) return "(this popup closes only from its own buttons)";
            popup.Close(null);
            return null;
        }
        if (Shell?.FlyoutIsPresented == true || Window.Page is FlyoutPage { IsPresented: true }) { OpenMenu(false); return null; }
        return ((IWindow)Window).BackButtonClicked() ? null : "(first page: Android would close the app here)";
    }

    string Answer(string answer)
    {
        if (Alerts.Count == 0) return "(no alert is open)";
        var a = Alerts[0];
        var word = answer.Trim().ToLowerInvariant();
        string result;
        if (word == "cancel") result = a.Kind == "action sheet" ? a.Cancel : null;
        else if (a.Kind == "alert") result = a.Accept != null && (word == "accept" || answer == a.Accept) ? "accept" : word == "accept" || answer == a.Cancel ? null : "?";
        else if (a.Kind == "prompt") result = word == "accept" ? a.InitialValue ?? "" : answer;
        else result = a.Buttons.Append(a.Destruction).Append(a.Cancel).FirstOrDefault(b => b != null && b.Equals(answer.Trim(), StringComparison.OrdinalIgnoreCase)) ?? "?";
        if (result == "?") return $"(answer accept, cancel{(a.Kind == "action sheet" ? " or a button's text" : "")})";
        Alerts.RemoveAt(0);
        a.Answer.SetResult(result);
        return null;
    }
}
