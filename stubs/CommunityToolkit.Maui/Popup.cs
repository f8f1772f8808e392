// Stands in for the CommunityToolkit.Maui package (not served here): the v1 Popup surface the app
// calls. A popup is shown over a page, keeps the result given to Close, and is listed in
// Popup.OpenPopups while open so that the phone-host stand-in can draw and tap it.
using LayoutAlignment = Microsoft.Maui.Primitives.LayoutAlignment;

namespace CommunityToolkit.Maui.Views
{
    [ContentProperty(nameof(Content))]
    public class Popup : Element
    {
        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(Popup), propertyChanged: (b, o, n) => ((Popup)b).OnContentChanged(n as View));
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup));
        public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size), typeof(Size), typeof(Popup), default(Size));
        public static readonly BindableProperty CanBeDismissedByTappingOutsideOfPopupProperty =
            BindableProperty.Create(nameof(CanBeDismissedByTappingOutsideOfPopup), typeof(bool), typeof(Popup), true);
        public static readonly BindableProperty HorizontalOptionsProperty =
            BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutAlignment), typeof(Popup), LayoutAlignment.Center);
        public static readonly BindableProperty VerticalOptionsProperty =
            BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutAlignment), typeof(Popup), LayoutAlignment.Center);

        /// <summary>The popups shown and not yet closed, the newest last.</summary>
        public static IReadOnlyList<Popup> OpenPopups => open;
        static readonly List<Popup> open = new();

        TaskCompletionSource<object?> result = new();

        public View? Content { get => (View?)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public Color? Color { get => (Color?)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public Size Size { get => (Size)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public bool CanBeDismissedByTappingOutsideOfPopup
        {
            get => (bool)GetValue(CanBeDismissedByTappingOutsideOfPopupProperty);
            set => SetValue(CanBeDismissedByTappingOutsideOfPopupProperty, value);
        }
        public LayoutAlignment HorizontalOptions { get => (LayoutAlignment)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutAlignment VerticalOptions { get => (LayoutAlignment)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }

        public event EventHandler<PopupOpenedEventArgs>? Opened;
        public event EventHandler<PopupClosedEventArgs>? Closed;

        /// <summary>Completes with the value given to Close.</summary>
        internal Task<object?> Result => result.Task;

        void OnContentChanged(View? content)
        {
            if (content == null) return;
            content.Parent = this;
            SetInheritedBindingContext(content, BindingContext);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Content != null) SetInheritedBindingContext(Content, BindingContext);
        }

        /// <summary>
        /// Nothing is drawn here. Showing only makes the page the popup's parent, gives the popup a
        /// fresh result and lists it in OpenPopups. The toolkit instead displays the popup through
        /// its platform handler.
        /// </summary>
        internal void Show(Page page)
        {
            Parent = page;
            result = new TaskCompletionSource<object?>();
            open.Add(this);
            Opened?.Invoke(this, new PopupOpenedEventArgs());
        }

        public void Close(object? result = null)
        {
            if (!open.Remove(this)) return;
            Closed?.Invoke(this, new PopupClosedEventArgs(result, false));
            this.result.TrySetResult(result);
        }

        public Task CloseAsync(object? result = null, CancellationToken token = default)
        {
            Close(result);
            return Task.CompletedTask;
        }
    }

    public class PopupOpenedEventArgs : EventArgs { }

    public class PopupClosedEventArgs : EventArgs
    {
        public PopupClosedEventArgs(object? result, bool wasDismissedByTappingOutsideOfPopup)
        {
            Result = result;
            WasDismissedByTappingOutsideOfPopup = wasDismissedByTappingOutsideOfPopup;
        }

        public object? Result { get; }
        public bool WasDismissedByTappingOutsideOfPopup { get; }
    }
}

namespace CommunityToolkit.Maui.Views
{
    public static class PopupExtensions
    {
        public static void ShowPopup<TPopup>(this Page page, TPopup popup) where TPopup : Popup => popup.Show(page);

        public static Task<object?> ShowPopupAsync<TPopup>(this Page page, TPopup popup, CancellationToken token = default) where TPopup : Popup
        {
            popup.Show(page);
            return popup.Result;
        }
    }
}

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged and never calls options. The toolkit's method registers
        /// its handlers and services, popups included.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder, Action<object>? options = null) => builder;
    }
}

// The app imports these namespaces without using a type from them; each needs one type to exist.
namespace CommunityToolkit.Maui.Core { internal static class Namespace { } }
namespace CommunityToolkit.Maui.Core.Extensions { internal static class Namespace { } }
namespace CommunityToolkit.Maui.Core.Primitives { internal static class Namespace { } }
namespace CommunityToolkit.Maui.Behaviors { internal static class Namespace { } }
namespace CommunityToolkit.Maui.Alerts { internal static class Namespace { } }
namespace CommunityToolkit.Maui.ImageSources { internal static class Namespace { } }
namespace CommunityToolkit.Maui.Layouts { internal static class Namespace { } }
namespace CommunityToolkit.Maui.Services { internal static class Namespace { } }
