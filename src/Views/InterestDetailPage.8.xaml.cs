using RENVIREL.Helper;
using RENVIREL.Models;
using System.Diagnostics;
using HtmlAgilityPack;
using static Microsoft.Maui.ApplicationModel.Permissions;
using RENVIREL.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Extensions.Primitives;
using System.Web;
using RENVIREL.CommonApiCall;
using RENVIREL.Views;

namespace RENVIREL.Views;

public partial class InterestDetailPage : ContentPage
{

	public InterestDetailPage(IntrestedArticle obj, string postDate, string tag, string ShareWhatsapp, string ShareFacebook, string TagTextColor)
	{
		InitializeComponent();

		// Check if the screen size is for smaller devices like mobile
		if (DeviceInfo.Idiom == DeviceIdiom.Phone)
		{
			// Set VerticalOptions to Start for smaller screens (Start = Top)
			AlbumsCollectionView.VerticalOptions = LayoutOptions.Start;
		}

		lblTitle.Text = obj.IntrestedTittle != null ? obj.IntrestedTittle : ""; // Article Title
		lblDate.Text = postDate != null ? postDate : "Jan 22, 2024 - 6:09 PM"; // Date
		lblTag.Text = tag != null ? tag : "news"; // Tag

		// A tag colour of exactly "#000000" gets white text; any other value gets black text,
		// chosen for contrast with the background set below.
		if(TagTextColor == "#000000")
			lblTagColor.TextColor = Colors.White;
		else
			lblTagColor.TextColor = Colors.Black;

		lblTagColor.BackgroundColor = Color.FromArgb(TagTextColor);

		lblParagraph.Text = ShareWhatsapp != null ? ShareWhatsapp : ""; // Paragraph label
		ImgCarousel.ItemsSource = obj.IntrestedImages;

		// With the string "a,b,c" this gives three entries. A string without commas gives one
		// entry, so only position 0 passes the guard.
		string[] images = obj.IntrestedImage.Split(',');
		ImgCarousel.PositionSelected += (s, e) =>
		{
			// The handler indexes both lists by the new position, so it returns early unless that
			// position exists in the carousel items and in the comma-split image string.
			if (e.NewValue >= obj.IntrestedImages.Count || e.NewValue >= images.Count())
				return;

			Debug.WriteLine("new------" +  e.NewValue);
			Debug.WriteLine("old------" + e.OldValue);

			foreach (var item in obj.IntrestedImages)
			{
				var currentIndex = obj.IntrestedImages.IndexOf(item);

				// Only the newly selected item is visible
				obj.IntrestedImages[currentIndex].IsVisibleImage = (currentIndex == e.NewValue );
				// The two flags are always opposite, so exactly one of the template's overlays
				// shows for each item.
				obj.IntrestedImages[currentIndex].IsNotVisibleImage = !obj.IntrestedImages[currentIndex].IsVisibleImage;

				obj.IntrestedImage = obj.IntrestedImages[e.NewValue].IntrestedImage;
				lblTitle.Text = obj.IntrestedImages[e.NewValue].IntrestedTittle;
				obj.SharePopupFacebook = obj.IntrestedImages[e.NewValue].SharePopupFacebook;
				obj.SharePopUpWhatsApp = obj.IntrestedImages[e.NewValue].SharePopUpWhatsApp;
				ShareWhatsapp = obj.IntrestedImages[e.NewValue].SharePopUpWhatsApp;
				ShareFacebook = obj.IntrestedImages[e.NewValue].SharePopupFacebook;
				obj.IntrestedImages[currentIndex].ArticleTypeName = obj.IntrestedImages[e.NewValue].ArticleTypeName;

				 // These copy the selected item's state onto the page's own article object.
				 obj.IsVisibleImage = obj.IntrestedImages[e.NewValue].IsVisibleImage;
				obj.IsNotVisibleImage = obj.IntrestedImages[e.NewValue].IsNotVisibleImage;
				obj.ArticleTypeName = obj.IntrestedImages[e.NewValue].ArticleTypeName;
			}


		};
		}
}
