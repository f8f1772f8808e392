/*
 * A footer view with three bindable text properties that turns taps on its labels into mailto or
 * tel links opened by the platform launcher.
 */
using Label = Microsoft.Maui.Controls.Label;

namespace RENVIREL.Views;

public partial class FooterSection : ContentView
{
    public static readonly BindableProperty IconProperty =
    BindableProperty.Create(nameof(Icon), typeof(string), typeof(FooterSection), string.Empty, propertyChanged:default);
    public string Icon
    {
        get => (string)GetValue(IconProperty)!;
        set => SetValue(IconProperty, value);
    }

    public static readonly BindableProperty PhoneProperty =
    BindableProperty.Create(nameof(Phone), typeof(string), typeof(FooterSection), string.Empty, propertyChanged: default);
    public string Phone
    {
        get => (string)GetValue(PhoneProperty)!;
        set => SetValue(PhoneProperty, value);
    }

    public static readonly BindableProperty DetailsProperty =
    BindableProperty.Create(nameof(Details), typeof(string), typeof(FooterSection), string.Empty, propertyChanged: default);
    public string Details
    {
        get => (string)GetValue(DetailsProperty)!;
        set => SetValue(DetailsProperty, value);
    }

    public FooterSection()
    {
        InitializeComponent();
    }
    private async void OnEmailTapped(object sender, EventArgs e)
    {
        // The tapped label's own text becomes the address, so any label can use this handler; the
        // cast throws if the sender is not a Label.
        var email = ((Label)sender).Text;
        await Launcher.OpenAsync(new Uri("mailto:" + email));
    }

    private async void PhoneLabel_Tapped(object sender, TappedEventArgs e)
    {
        string text = lblPhone.Text;
        if (string.IsNullOrEmpty(text))
            return;
        // Text containing @ is sent as email, so the same label can hold either kind of contact.
        if (text.Contains("@"))
        {
            await Launcher.OpenAsync(new Uri("mailto:" + text));
        }
        else
        {
            var phoneMatch = System.Text.RegularExpressions.Regex.Match(text, @"\+?\d[\d\s()-]+");
            if (phoneMatch.Success)
            {
                // Example: "+31 (0)20 123 45" loses the bracketed zero, then everything but digits
                // and plus, giving "+312012345".
                string phone = System.Text.RegularExpressions.Regex.Replace(phoneMatch.Value, @"\((0)\)", "");
                phone = System.Text.RegularExpressions.Regex.Replace(phone, @"[^\d+]", "");
                if (!string.IsNullOrEmpty(phone))
                {
                    await Launcher.OpenAsync(new Uri("tel:" + phone));
                }
            }
        }
    }
}
