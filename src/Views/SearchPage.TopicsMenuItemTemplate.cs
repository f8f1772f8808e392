/*
 * Builds the item template for the search page's topics menu. Each item becomes a full-width white
 * button wrapped in a stack layout, with its text bound to the item's Title and its clicks sent to
 * the page's TopicMenuItem_Clicked handler. The style and text colour come from
 * FindStaticResource, which checks page resources before application resources.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Graphics;
using RENVIREL.DataModels;
using RENVIREL.ViewModels;

namespace RENVIREL.Views
{
    public partial class SearchPage : ContentPage
    {
        private DataTemplate CreateTopicsMenuItemTemplate()
        {
            // The factory runs for each item the template creates, so every item gets its own
            // button and handler subscription.
            return new DataTemplate(() =>
            {
                Button TopicsMenuItem = new Button
                {
                    StyleId = "TopicsMenuItem",
                    Margin = new Thickness(0.0, -12.0, 0.0, 0.0),
                    BackgroundColor = Colors.White,
                    CornerRadius = 0,
                    FontFamily = "FreightSans-Pro-Medium",
                    FontSize = 14.0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                TopicsMenuItem.Clicked += TopicMenuItem_Clicked;
                TopicsMenuItem.SetValue(VisualElement.StyleProperty, FindStaticResource("ExpandablePanelTitleDefaultStyle"));
                TopicsMenuItem.SetBinding(Button.TextProperty, nameof(Topics.Title));
                // Set after the style, this local value takes precedence over any text colour the
                // style supplies.
                TopicsMenuItem.SetValue(Button.TextColorProperty, FindStaticResource("Hyperlink"));

                StackLayout layout = new StackLayout();
                layout.Children.Add(TopicsMenuItem);
                return layout;
            });
        }

        private object FindStaticResource(string key)
        {
            // Page resources are searched first, so a page-level key shadows an application-wide
            // key of the same name.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // A key found in neither dictionary yields null, which callers pass straight to
            // SetValue.
            return null;
        }
    }
}
