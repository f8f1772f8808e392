namespace RENVIREL.Views
{
    // PLACEHOLDER: replaced by the area that owns it.
    public partial class MainContentBack : ContentView
    {
    }
}
