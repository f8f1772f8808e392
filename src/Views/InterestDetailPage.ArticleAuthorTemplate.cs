/*
 * Builds, in code, the item template that renders one ArticleAuthor as a vertical stack: an image,
 * text labels, an action row, an HTML body, a video web view, a second action row and a nested
 * list of related articles. Each control binds by property name to the item it is applied to. The
 * action rows send taps to a command found through ViewModelBinding and pass the tapped item
 * along.
 */
using RENVIREL.Models;
using RENVIREL.ViewModels;
using CommunityToolkit.Maui.Core.Primitives;
using System.Net.Http;
using Maui.PDFView;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using System.Net.NetworkInformation;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Newtonsoft.Json.Linq;
using RENVIREL.Services;
using Microsoft.Extensions.DependencyInjection;
namespace RENVIREL.Views;

public partial class InterestDetailPage : ContentPage
{
    private static DataTemplate CreateArticleAuthorTemplate()
    {
        // The factory runs each time a control is created from the template, so every item gets
        // its own controls.
        return new DataTemplate(() =>
        {
            var layout = new VerticalStackLayout();

            var image = new Image { Aspect = Aspect.AspectFill };
            image.SetBinding(Image.IsVisibleProperty, nameof(ArticleAuthor.IsVisibleImage));
            image.SetBinding(Image.SourceProperty, nameof(ArticleAuthor.Image));
            layout.Children.Add(image);

            var title = new Label { FontAttributes = FontAttributes.Bold };
            title.SetBinding(Label.TextProperty, nameof(ArticleAuthor.Title));
            layout.Children.Add(title);

            var publishedDate = new Label();
            publishedDate.SetBinding(Label.TextProperty, nameof(ArticleAuthor.FormattedPublishedDate));
            layout.Children.Add(publishedDate);

            var subtitle = new Label();
            subtitle.SetBinding(Label.TextProperty, nameof(ArticleAuthor.Subtitle));
            layout.Children.Add(subtitle);

            var videoLength = new Label();
            videoLength.SetBinding(Label.TextProperty, nameof(ArticleAuthor.YouTubeVideoLength));
            layout.Children.Add(videoLength);

            var description = new Label();
            description.SetBinding(Label.TextProperty, nameof(ArticleAuthor.Description));
            layout.Children.Add(description);

            layout.Children.Add(CreateActionsRow());

            var bodySource = new HtmlWebViewSource();
            bodySource.SetBinding(HtmlWebViewSource.HtmlProperty, nameof(ArticleAuthor.Body));
            var body = new Microsoft.Maui.Controls.WebView { Source = bodySource };
            // The body's height comes from WebViewHeight on the item, not from the size of the
            // HTML.
            body.SetBinding(Microsoft.Maui.Controls.WebView.HeightRequestProperty, nameof(ArticleAuthor.WebViewHeight));
            layout.Children.Add(body);

            var video = new Microsoft.Maui.Controls.WebView();
            video.SetBinding(Microsoft.Maui.Controls.WebView.IsVisibleProperty, nameof(ArticleAuthor.IsVisibleVideo));
            video.SetBinding(Microsoft.Maui.Controls.WebView.SourceProperty, nameof(ArticleAuthor.Video));
            layout.Children.Add(video);

            // CreateActionsRow is called again rather than reusing the first row, because a MAUI
            // view can have only one parent.
            layout.Children.Add(CreateActionsRow());

            var relatedArticles = new CollectionView();
            // The nested CollectionView has no ItemTemplate set, so each related article is shown
            // with the default item display.
            relatedArticles.SetBinding(ItemsView.ItemsSourceProperty, nameof(ArticleAuthor.IntrestedArticle));
            layout.Children.Add(relatedArticles);

            return layout;
        });
    }

    private static View CreateActionsRow()
    {
        var row = new HorizontalStackLayout();

        var tap = new TapGestureRecognizer();
        // The tap recognizer sits on the whole row, so tapping either image runs the same command.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, ViewModelBinding("ButtonCommand"));
        // The "." binding passes the whole ArticleAuthor as the parameter, which tells the command
        // which article was tapped.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        row.GestureRecognizers.Add(tap);

        var star = new Image();
        star.SetBinding(Image.SourceProperty, nameof(ArticleAuthor.IfStar));
        row.Children.Add(star);

        var favourite = new Image();
        favourite.SetBinding(Image.SourceProperty, nameof(ArticleAuthor.SelectionFavourites));
        row.Children.Add(favourite);

        return row;
    }
}
