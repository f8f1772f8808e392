using RENVIREL.Dtos;
using RENVIREL.Models;
using System.Collections.Generic;

namespace RENVIREL.ViewModels
{
    public class AlbumsViewModel
    {
        public IReadOnlyCollection<AlbumGroupedDto> Albums { get; set; }
        public string LatestNews { get; set; }
    }
    /// <summary>
    /// Request body for the favourite lookup; serialized as JSON with the user's token and the
    /// article id.
    /// </summary>
    public class EditFavouritesDetailViewModel
    {
        public string IDToken { get; set; }

        public string ArticleId { get; set; }
    }
}
