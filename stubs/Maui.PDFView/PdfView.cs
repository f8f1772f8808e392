// Stands in for the Maui.PDFView package (not served here): a view that names the PDF file it shows.
namespace Maui.PDFView;

public class PdfView : View
{
    public static readonly BindableProperty UriProperty =
        BindableProperty.Create(nameof(Uri), typeof(string), typeof(PdfView));

    public static readonly BindableProperty IsHorizontalProperty =
        BindableProperty.Create(nameof(IsHorizontal), typeof(bool), typeof(PdfView), false);

    /// <summary>Path of the PDF file shown.</summary>
    public string? Uri { get => (string?)GetValue(UriProperty); set => SetValue(UriProperty, value); }

    public bool IsHorizontal { get => (bool)GetValue(IsHorizontalProperty); set => SetValue(IsHorizontalProperty, value); }
}

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseMauiPdfView(this MauiAppBuilder builder) => builder;
}
