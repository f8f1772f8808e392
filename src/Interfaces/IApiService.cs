/*
 * Declares the asynchronous calls that fetch each remote payload: content, articles, login, media,
 * products, documents, membership, wallet pass data and popularity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RENVIREL.DataModels;

namespace RENVIREL.Interfaces
{
    public interface IApiService
    {
        Task<ContentRoot> ContentApisAsync();
        Task<ArticleRoot> ArticleApisAsync();
        Task<LoginRoot> LoginApiAsync(string userName, string password);
        /// <summary>
        /// Returns no data, so callers only learn whether it completed.
        /// </summary>
        Task MediaApisAsync();
        Task<ProductRoot> ProductApisAsync();
        /// <summary>
        /// The only call that takes input besides login; it returns a list of document responses.
        /// </summary>
        Task<List<DocumentRoot>> DocumentApisAsync(List<string> displayReferences);
        Task<MembershipRoot> MembershipApiAsync();
        Task<GooglePassRoot> GooglePassDataAsync();
        Task<ApplePassRoot> ApplePassDataAsync();
        Task<PopularRoot> PopularApisAsync();
    }
}
