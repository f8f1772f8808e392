namespace RENVIREL.Models
{
    // PLACEHOLDER: replaced by the area that owns it.
    public partial class SupportItem : object
    {
    }
}
