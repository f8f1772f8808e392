namespace RENVIREL.Views.Settings
{
    // PLACEHOLDER: replaced by the area that owns it.
    public partial class ManageTopicsPage : ContentPage
    {
    }
}
