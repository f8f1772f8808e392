// Stands in for the SkiaSharp MAUI views (not served here): a Lottie animation view that only
// names its source, and the builder call that registers the views.
namespace SkiaSharp.Views.Maui.Controls
{
    public class SKLottieView : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(SKLottieView));

        public static readonly BindableProperty RepeatCountProperty =
            BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(SKLottieView), 0);

        public string? Source { get => (string?)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        public int RepeatCount { get => (int)GetValue(RepeatCountProperty); set => SetValue(RepeatCountProperty, value); }
    }
}

namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}
