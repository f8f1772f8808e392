/*
 * Image, title, description and background colour for one introduction screen.
 */
namespace RENVIREL.Models
{
	public class GetStarted
	{
		public int Id { get; set; }
		public string Image { get; set; } = string.Empty;
		public string Title { get; set; } = string.Empty;
		public string Description { get; set; } = string.Empty;
		/// <summary>
		/// Stays transparent unless a colour is set.
		/// </summary>
		public Color BackgroundColor { get; set; } = Colors.Transparent;
	}
}
