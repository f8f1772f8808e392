/*
 * Builds the data template for each author row in the search page's list: a padded container
 * holding one label bound to the author's Title, with visual states that switch the container
 * background. The label's text color comes from a lookup that checks the page's resources before
 * the application's.
 */
using RENVIREL.Models;
using Microsoft.Maui.Controls.Internals;

namespace RENVIREL.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SearchPage : ContentPage
{
    private DataTemplate CreateAuthorItemTemplate()
    {
        // The factory runs for each row it creates, so every row gets its own label, name scope
        // and state group.
        return new DataTemplate(() =>
        {
            var container = new ContentView
            {
                Padding = new Thickness(10, 0, 10, 1)
            };

            var titleLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                Padding = new Thickness(10),
                BackgroundColor = Colors.Transparent,
                FontFamily = "FreightSans-Pro-Medium",
                FontSize = 15,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // A fresh name scope per container lets each row register the same name "TitleLabel"
            // without clashing.
            var nameScope = new NameScope();
            NameScope.SetNameScope(container, nameScope);
            ((INameScope)nameScope).RegisterName("TitleLabel", titleLabel);
            if (titleLabel.StyleId == null)
            {
                titleLabel.StyleId = "TitleLabel";
            }

            var normalState = new VisualState { Name = "Normal" };
            normalState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = Colors.White
            });

            var selectedState = new VisualState { Name = "Selected" };
            selectedState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = Colors.Transparent
            });

            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(normalState);
            commonStates.States.Add(selectedState);
            // The states are attached to the container, so selection turns the container
            // transparent while the label's own background stays transparent.
            VisualStateManager.GetVisualStateGroups(container).Add(commonStates);

            titleLabel.SetBinding(Label.TextProperty, nameof(ArticleAuthor.Title));
            // The color is resolved once, when the row is built; a missing key sets null.
            titleLabel.SetValue(Label.TextColorProperty, FindResource("RENVIRELBlue"));

            container.Content = titleLabel;
            return container;
        });
    }

    /// <summary>
    /// Page resources take priority over application resources when both define the key.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }

        return null;
    }
}
