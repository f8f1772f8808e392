/*
 * Loads the member's products and work circumstances from the repository, keeps the paid-up active
 * ones, and exposes them with dictionary-sourced heading text for a proof-of-membership page. The
 * constructor starts the load without awaiting it, so the bound properties fill in after
 * construction. When no product qualifies, or the main load fails, the content is hidden and a
 * popup is shown on the main thread instead. Choosing a product navigates to a PDF page keyed by
 * its display reference.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
    public partial class ProofOfMembershipVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;

        /// <summary>
        /// Starts false, becomes true once loading begins, and returns to false when nothing
        /// qualifies or loading fails.
        /// </summary>
        [ObservableProperty] bool? displayContentPage = false;
        [ObservableProperty] string? acceptanceText;
        [ObservableProperty] string? title;
        [ObservableProperty] string? displayReference;
        [ObservableProperty] string? segmentDescription;
        [ObservableProperty] string? subSegmentCode;
        [ObservableProperty] string? subSegmentDescription;
        [ObservableProperty] ObservableCollection<ProductListItems>? productResponses;
        public ICommand NavigateToPolicyPdfCommand { get; }

        public ProofOfMembershipVM(ICommonRepo contentRepo, ILogService errorLog)
        {
            _commonRepo = contentRepo;
            _errorLog = errorLog;
            // Not awaited, so the constructor returns before any data is loaded.
            GetContentAsync();

            NavigateToPolicyPdfCommand = new AsyncRelayCommand<ProductListItems>(NavigateToPolicyPdf);
        }

        public async Task GetContentAsync()
        {
            await _commonRepo.GetAllDataAsync<DataModels.MembershipCardInfo>();
            try
            {
                DisplayContentPage = true;
                List<DataModels.ProductList> products = await _commonRepo.GetAllDataAsync<DataModels.ProductList>();
                var circumstances = await _commonRepo.GetAllDataAsync<DataModels.WorkCircumstance>();

                // The inner join pairs products and circumstances by display reference, so a
                // product with no circumstance is dropped. A product with two circumstances yields
                // two pairs, which the grouping merges into one item whose segment fields come
                // from the first pair.
                var productResponses = products.
                        Join(
                        circumstances,
                        product => product.displayReference,
                        workCircumstance => workCircumstance.DisplayReference,
                        (product, workCircumstance) => new
                        {
                            product,
                            workCircumstance
                        })
                    .Where(a => a.product.totalOutstandingBalance <= 0 && a.product.statusDescription == "Active")
                    .GroupBy(a => a.product.displayReference)
                    .Select(g => new ProductListItems
                    {
                        SegmentDescription = g.First().workCircumstance.segmentDescription,
                        SubSegmentDescription = g.First().workCircumstance.subSegmentDescription,
                        displayReference = g.Key,
                        SegmentCode = g.First().workCircumstance.segmentCode,
                    })
                    .ToList();

                // An empty result takes the else branch, which shows the no-membership popup.
                if (productResponses != null && productResponses.Count > 0)
                {
                    // Both entries are looked up by fixed keys and are read only when at least one
                    // product qualifies.
                    DataModels.Dictionaries title = await _commonRepo.GetSingleDataAsync<DataModels.Dictionaries>("proofofmembershiptitle");
                    DataModels.Dictionaries subheading = await _commonRepo.GetSingleDataAsync<DataModels.Dictionaries>("proofofmembershipsubtitle");

                    this.Title = title.Value;
                    this.ProductResponses = new ObservableCollection<ProductListItems>(productResponses);
                    this.AcceptanceText = subheading.Value;
                }
                else
                {
                    // Hides the content and returns early, leaving the title, subtitle and product
                    // list unset.
                    DisplayContentPage = false;
                    // The popup is shown on the main thread.
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        var page = Application.Current.MainPage;
                        var popup = new Views.Settings.CustomProofOfMembershipPopup();

                        page.ShowPopup(popup);
                    });
                    return;
                }

            }
            catch (Exception)
            {
                // Reached by a failure at any step inside the try block, including the dictionary
                // lookups.
                DisplayContentPage = false;
                // The popup is shown on the main thread, as in the branch above.
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    var page = Application.Current.MainPage;
                    var popup = new Views.Settings.HandleGenericErrorPopup();
                    page.ShowPopup(popup);
                });
            }
        }
        private async Task NavigateToPolicyPdf(ProductListItems product)
        {
            // A null or empty reference does nothing, so no page is opened without an id.
            if (!string.IsNullOrEmpty(product.displayReference))
            {
                // The reference is passed as the id query parameter of the route.
                await Shell.Current.GoToAsync($"PolicyPdfPage?id={product.displayReference}").ConfigureAwait(false);
            }
        }
    }
}
