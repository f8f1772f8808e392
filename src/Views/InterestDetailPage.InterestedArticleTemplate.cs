/*
 * Builds, in code, the view for one article item on the interest detail page: a padded ContentView
 * with Normal and Selected background states, holding a Border around a two-row grid. Row 0 shows
 * either a colored top bar with a type label, or an image with a colored bar along its bottom and
 * an indented type label. The bound IsVisibleImage and IsNotVisibleImage flags pick which set is
 * visible. Row 1 holds the bold title. Bar colors come from data triggers on ArticleTypeName, and
 * FindResource looks up their colors in page resources, then application resources.
 */
using RENVIREL.Models;
using RENVIREL.Services;
using RENVIREL.Utility;
using RENVIREL.ViewModels;
using RENVIREL.Views;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace RENVIREL.Views
{
    public partial class InterestDetailPage : ContentPage
    {
        /// <summary>
        /// Each call builds a new view tree. Every binding is a path string resolved against the
        /// item's BindingContext, so that object must expose the flag, image, type and title
        /// properties named below.
        /// </summary>
        private View LoadArticleItemView()
        {
            var itemView = new ContentView
            {
                Padding = new Thickness(10, 0, 10, 1)
            };

            // The group and state names must be spelled exactly this way for the
            // VisualStateManager to apply them when the item enters those states.
            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            var normalState = new VisualState { Name = "Normal" };
            normalState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.White });
            commonStates.States.Add(normalState);
            var selectedState = new VisualState { Name = "Selected" };
            selectedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent });
            commonStates.States.Add(selectedState);
            VisualStateManager.GetVisualStateGroups(itemView).Add(commonStates);

            var layoutGrid = new Grid();
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Shown only when there is no image. Its color is set only by the type triggers, so a
            // type name outside the six listed leaves the bar at its default color.
            var topBar = new BoxView
            {
                Margin = new Thickness(10, 0, 0, 10),
                HeightRequest = 4,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(topBar, 0);
            topBar.SetBinding(VisualElement.IsVisibleProperty, "IsNotVisibleImage");
            AddArticleTypeTriggers(topBar);
            layoutGrid.Children.Add(topBar);

            // The image grid shares row 0 with topBar and both type labels. The opposite
            // visibility flags keep only one arrangement showing at a time.
            var imageGrid = new Grid();
            Grid.SetRow(imageGrid, 0);
            imageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var articleImage = new Image
            {
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(articleImage, 0);
            articleImage.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleImage");
            articleImage.SetBinding(Image.SourceProperty, "IntrestedImage");
            imageGrid.Children.Add(articleImage);

            // With End alignment and the same 10 margin as the image, in the same single-row cell,
            // this bar sits along the image's bottom edge.
            var imageBar = new BoxView
            {
                Margin = new Thickness(10),
                HeightRequest = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(imageBar, 0);
            imageBar.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleImage");
            AddArticleTypeTriggers(imageBar);
            imageGrid.Children.Add(imageBar);

            layoutGrid.Children.Add(imageGrid);

            var typeLabelWithImage = new Label
            {
                Margin = new Thickness(10, 0, 0, 10),
                Style = FindResource("ArticleLandingLabel3") as Style
            };
            Grid.SetRow(typeLabelWithImage, 0);
            typeLabelWithImage.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleImage");
            typeLabelWithImage.SetBinding(Label.TextProperty, "ArticleTypeName");
            layoutGrid.Children.Add(typeLabelWithImage);

            // Same text and style as the label above, differing only in margin and in being bound
            // to the opposite flag.
            var typeLabelWithoutImage = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                Style = FindResource("ArticleLandingLabel3") as Style
            };
            Grid.SetRow(typeLabelWithoutImage, 0);
            typeLabelWithoutImage.SetBinding(VisualElement.IsVisibleProperty, "IsNotVisibleImage");
            typeLabelWithoutImage.SetBinding(Label.TextProperty, "ArticleTypeName");
            layoutGrid.Children.Add(typeLabelWithoutImage);

            var titleLabel = new Label
            {
                StyleId = "TitleLabel",
                Margin = new Thickness(10, 0, 10, 10),
                FontAttributes = FontAttributes.Bold,
                FontFamily = "FreightText-Pro-Bold",
                FontSize = 28,
                TextColor = FindResource("RENVIRELDarkGrey") as Color,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, "IntrestedTittle");
            layoutGrid.Children.Add(titleLabel);

            var border = new Border { Content = layoutGrid };
            itemView.Content = border;
            return itemView;
        }

        /// <summary>
        /// Registers six triggers on the same bar, each matching one type name to one color key.
        /// </summary>
        private void AddArticleTypeTriggers(BoxView boxView)
        {
            AddColorTrigger(boxView, "News", "RENVIRELBlue");
            AddColorTrigger(boxView, "Case Study", "RENVIRELOrange");
            AddColorTrigger(boxView, "Guide", "RENVIRELPink");
            AddColorTrigger(boxView, "Journals", "RENVIRELGreen");
            AddColorTrigger(boxView, "Video", "RENVIRELLightGreen");
            AddColorTrigger(boxView, "FAQ", "RENVIRELPurple");
        }

        private void AddColorTrigger(BoxView boxView, string articleType, string colorKey)
        {
            // The color is looked up once, when the trigger is built, not when it fires. A missing
            // key gives a setter whose value is null.
            var trigger = new DataTrigger(typeof(BoxView))
            {
                Binding = new Binding("ArticleTypeName"),
                Value = articleType
            };
            trigger.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = FindResource(colorKey) });
            boxView.Triggers.Add(trigger);
        }

        private object FindResource(string key)
        {
            // The page's own dictionary is checked first, so a page-level key hides an
            // application-level key with the same name. The method returns null when neither
            // dictionary has the key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
