using System.Globalization;

namespace RENVIREL.Utility
{
    /// <summary>Colour of an app resource, looked up when a value is converted.</summary>
    static class AppColors
    {
        public static Color Get(string key) =>
            Application.Current?.Resources.TryGetValue(key, out var value) == true ? (Color)value : Colors.Transparent;
    }

    /// <summary>A tick for a chosen My News item, a plus for one not chosen.</summary>
    public class BooleanToSymbolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? "\u2713" : "+";
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>A chosen My News item is filled with the brand blue; its label (parameter LabelBackground) too.</summary>
    public class BooleanToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is true ? AppColors.Get("RENVIRELBlue") : (parameter as string == "LabelBackground" ? AppColors.Get("RENVIRELGrey") : AppColors.Get("RENVIRELWhite"));
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>A My News item not chosen shows its image dimmed.</summary>
    public class BooleanToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? 1.0 : 0.5;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>The tick of a chosen sort or filter option shows white on the blue frame, and hides otherwise.</summary>
    public class SortFilterBooleanToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? Colors.White : Colors.Transparent;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>The text of a chosen sort or filter option shows white on the blue frame.</summary>
    public class SelectedTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? Colors.White : AppColors.Get("RENVIRELBlue");
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>Case studies are filtered by interests first, so their topics header moves below the interests.</summary>
    public class ArticleTypeLabelToGridRowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value as string == "Case Study" ? 2 : 0;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>The topics list goes under its header (see ArticleTypeLabelToGridRowConverter).</summary>
    public class ArticleTypeCollectionToGridRowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value as string == "Case Study" ? 3 : 1;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>A journal image's height: the given number, else the default.</summary>
    public class ImageHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is double height && height > 0 ? height : 200.0;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>Visible when the value is true.</summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>A topic's chip shows its title on one line.</summary>
    public class TopicsChipTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as string)?.Replace('\n', ' ').Trim();
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
