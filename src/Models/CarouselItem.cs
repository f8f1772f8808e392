/*
 * Pairs a title with a MAUI view shown as one carousel entry; neither is initialized.
 */
namespace RENVIREL.Models
{
    public class CarouselItem
    {
        public string Title { get; set; }
        public ContentView Content { get; set; }
    }
}
