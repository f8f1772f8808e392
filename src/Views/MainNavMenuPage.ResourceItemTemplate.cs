/*
 * Builds the data template for resource entries in the navigation menu. Each item is a grid
 * holding a transparent, tappable frame with a small image and a text label, and every tap is
 * routed to ResourceMenuItem_Clicked on this page.
 */
namespace RENVIREL.Views;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

public partial class MainNavMenuPage : ContentView
{
    private DataTemplate CreateResourceMenuItemTemplate()
    {
        // The factory lambda runs once per displayed item, so each item gets its own controls and
        // its own tap recognizer.
        return new DataTemplate(() =>
        {
            Grid grid = new Grid();
            grid.VerticalOptions = LayoutOptions.CenterAndExpand;

            Frame frame = new Frame();
            // The negative top margin pulls the frame up by 5 units, while the left margin of 15
            // indents it.
            frame.Margin = new Thickness(15, -5, 0, 0);
            frame.Padding = new Thickness(1);
            frame.BackgroundColor = Colors.Transparent;
            frame.BorderColor = Colors.Transparent;
            frame.HasShadow = false;
            frame.HeightRequest = 40;
            frame.HorizontalOptions = LayoutOptions.StartAndExpand;
            frame.VerticalOptions = LayoutOptions.Center;

            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += ResourceMenuItem_Clicked;
            frame.GestureRecognizers.Add(tapGesture);

            StackLayout stack = new StackLayout();
            stack.Orientation = StackOrientation.Horizontal;
            stack.VerticalOptions = LayoutOptions.Center;

            Image image = new Image();
            image.HeightRequest = 15;
            // Both bindings resolve against each item's binding context, which needs ImageSource
            // and Value properties.
            image.SetBinding(Image.SourceProperty, "ImageSource");
            image.VerticalOptions = LayoutOptions.Center;
            stack.Children.Add(image);

            Label label = new Label();
            label.Margin = new Thickness(6, 0, 0, 0);
            label.FontFamily = "FreightSans-Pro-Medium";
            label.FontSize = 13;
            label.SetBinding(Label.TextProperty, "Value");
            // The colour is looked up in this view's resources first, then in the application's;
            // if neither has it, or it isn't a Color, the label keeps its default colour.
            if (Resources.TryGetValue("RENVIRELBlue", out object blue)
                || (Application.Current != null && Application.Current.Resources.TryGetValue("RENVIRELBlue", out blue)))
            {
                if (blue is Color color)
                    label.TextColor = color;
            }
            label.VerticalOptions = LayoutOptions.Center;
            stack.Children.Add(label);

            frame.Content = stack;
            grid.Children.Add(frame);
            return grid;
        });
    }
}
