using RENVIREL.Helpers;
using RENVIREL.Models;
using RENVIREL.Services;
using RENVIREL.ViewModels;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using RENVIREL.Dtos;
using DeviceInfo = Microsoft.Maui.Devices.DeviceInfo;
namespace RENVIREL.Views;

[QueryProperty(nameof(ArticleAuthor), "ArticleAuthor")]
public partial class EditFavouritesDetailPage
{

    private ArticleAuthor _articleAuthor;
    public ArticleAuthor ArticleAuthor
    {
        get => _articleAuthor;
        set
        {
            _articleAuthor = value;
            // Shell applies the query parameter through this setter, so setting it starts the
            // request; the void async call runs without being awaited.
            LoadFavouriteProduct(value);
        }
    }
    private readonly ApiSettingsService _apiSettingsService;
    private string websiteBaseUrl;
    private MasterPageViewModel _masterPageViewModel;
    public EditFavouritesDetailPage(ApiSettingsService apiSettingsService, MasterPageViewModel masterPageView)
    {
       
        InitializeComponent();
        _apiSettingsService = apiSettingsService;
        _helper = new Helper(_apiSettingsService);
        _masterPageViewModel = masterPageView;
        websiteBaseUrl = _apiSettingsService.BaseUrl;
        // Hides the bottom tab bar as soon as the page is built, before any article is loaded.
        masterPageView.TabFooterVisbility = false;
    }
    
    ArticleAuthor articleAuthor;

    public async void LoadFavouriteProduct(ArticleAuthor articleAuthors)
    {

        var credentials = new EditFavouritesDetailViewModel
        {
            IDToken = Settings.Token,
            ArticleId = articleAuthors.UnicId
        };

        // JsonContent will create the JSON and ensure correct Content-Type (application/json)
        var content = JsonContent.Create(credentials);

        // If your endpoint requires NTLM:
        var handler = new HttpClientHandler
        {
            Credentials = System.Net.CredentialCache.DefaultCredentials
        };
        using var client = new HttpClient(handler);

        var response = await client.PostAsync($"{_apiSettingsService.BaseUrl}EditFavouriteProduct.php", content);
        var rawJson = await response.Content.ReadAsStringAsync();

        try
        {
       
           // A missing key throws KeyNotFoundException and a non-string value throws
           // InvalidOperationException; both land in the catch below, as does malformed JSON.
           var jsonDoc = JsonDocument.Parse(rawJson);
            // Star state and favourite selection come from the passed item, not from the server
            // reply, so they survive the rebuild below.
            var status = articleAuthors.IfStar;
            var selectedFavourite = articleAuthors.SelectionFavourites;
            articleAuthor = new ArticleAuthor
            {
                UnicId = jsonDoc.RootElement.GetProperty("id").GetString(),
                FormattedPublishedDate = jsonDoc.RootElement.GetProperty("pubDate").GetString(),
                Title = WebUtility.HtmlDecode(jsonDoc.RootElement.GetProperty("title").GetString()),
                Subtitle = WebUtility.HtmlDecode(jsonDoc.RootElement.GetProperty("subtitle").GetString()),
                Description = WebUtility.HtmlDecode(jsonDoc.RootElement.GetProperty("description").GetString()),
                AuthorName = WebUtility.HtmlDecode(jsonDoc.RootElement.GetProperty("author").GetString()),
                Image = jsonDoc.RootElement.GetProperty("image").GetString(),
                Video = jsonDoc.RootElement.GetProperty("video").GetString(),
                Body = WebUtility.HtmlDecode(jsonDoc.RootElement.GetProperty("html").GetString()),
                WebViewHeight = 940,
                IfStar = status,
                SelectionFavourites = selectedFavourite,
                IsVisibleImage = !string.IsNullOrWhiteSpace(jsonDoc.RootElement.GetProperty("image").GetString()),
                IsVisibleVideo = !string.IsNullOrWhiteSpace(jsonDoc.RootElement.GetProperty("video").GetString()),
            };
        }
        catch (Exception ex)
        {
            // On any parse failure the alert shows, the method returns and the loading overlay
            // stays visible.
            await DisplayAlert("Error", "Failed to get response", "OK");
            return;
        }
        MainThread.BeginInvokeOnMainThread(() =>
        {
            SectionBodyLabel.TextType = TextType.Html;
            OnPropertyChanged();
        });

        MainThread.BeginInvokeOnMainThread(() =>
        {
            this.BindingContext = articleAuthor;
        });
        // Gives the queued binding update time to render before the overlay is hidden.
        await Task.Delay(500);
        LoadingPopupOverlay.IsVisible = false;

    }

    public async void LoadArticleDetails(string filePath)
    {
    }
}
