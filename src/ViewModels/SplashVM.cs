/*
 * Chooses the first page after launch and starts the data downloads that page needs. The
 * constructor stores the services and starts InitializeData without awaiting it. InitializeData
 * prepares the local database, counts the saved login sessions, reads the "loginflag" preference
 * and picks one of three pages. Each page gets its own mix of awaited and background API fetches,
 * each followed by validation against the local database. Background work runs on thread-pool
 * tasks that nothing awaits, so navigation does not wait for them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace RENVIREL.ViewModels;

public partial class SplashVM : ObservableObject
{
    private readonly IApiService _apiService;
    private readonly IContentDataService _dataService;
    private readonly IArticleDataService _articleDataService;
    private readonly IPopularDataService _popularDataService;
    private readonly ICustomDataService _customDataService;
    private readonly IProdDocDataService _prodDocDataService;
    private readonly IMembershipDataService _membershipDataService;
    private readonly ILogService _errorLog;
    private readonly IAlertDialog _alertDialog;
    private readonly ICommonRepo _commonRepo;

    public SplashVM(IContentDataService dataService, IApiService apiService,
        IArticleDataService articleDataService, IProdDocDataService prodDocDataService, ILogService errorLog,
        ICustomDataService customDataService,
        IMembershipDataService membershipDataService, ICommonRepo commonRepo, IAlertDialog alertDialog,
        IPopularDataService popularDataService)
    {
        try
        {
            _commonRepo = commonRepo;
            _apiService = apiService ?? throw new ArgumentNullException(nameof(apiService));
            _dataService = dataService ?? throw new ArgumentNullException(nameof(dataService));
            _articleDataService = articleDataService ?? throw new ArgumentNullException(nameof(articleDataService));
            _customDataService = customDataService ?? throw new ArgumentNullException(nameof(customDataService));
            _prodDocDataService = prodDocDataService ?? throw new ArgumentNullException(nameof(prodDocDataService));
            _errorLog = errorLog ?? throw new ArgumentNullException(nameof(errorLog));
            _alertDialog = alertDialog;
            _membershipDataService = membershipDataService;
            InitializeData();
        }
        catch (Exception ex)
        {
        }

        // Assigned after the try block, so it is set even when a null check above throws.
        _popularDataService = popularDataService;
    }

    private async Task InitializeData()
    {
        try
        {
            await _customDataService.InitializeDatabaseAsync();
            var loginFlag = Preferences.Get("loginflag", string.Empty);

            // Keeps only sessions with a GUID that is neither empty nor the empty-GUID string. If
            // two rows share a GUID, ToDictionary throws, and the outer catch logs it without
            // navigating.
            var LoginData = (await _commonRepo.GetAllDataAsync<LoginRoot>())
                .Where(d => !string.IsNullOrEmpty(d.SessionGuid) && d.SessionGuid != Guid.Empty.ToString())
                .ToDictionary(d => d.SessionGuid, d => d.Firstname);
            // With no login flag, a session gives HomePage and no session gives LandingPage. With
            // the flag set, a session gives HomePage and no session gives MemberLoginPage. For
            // example, a set flag with zero sessions goes to MemberLoginPage.
            var pageToNavigate = string.IsNullOrEmpty(loginFlag)
                ? LoginData.Count() > 0
                    ? "HomePage"
                    : LoginData.Count() == 0
                        ? "LandingPage"
                        : "MemberLoginPage"
                : LoginData.Count() > 0
                    ? "HomePage"
                    : "MemberLoginPage";

            if (pageToNavigate == "LandingPage")
            {
                var contentData = await _apiService.ContentApisAsync();

                // Failed content validation starts the splash over instead of going on.
                if (!await _dataService.DatabaseValidation(contentData))
                {
                    // There is no retry limit, so the splash waits five seconds and tries again
                    // until validation passes. Only after it passes does control reach the
                    // navigation at the end.
                    await Task.Delay(TimeSpan.FromSeconds(5));
                    await InitializeData();
                    return;
                }
            }
            else if (pageToNavigate == "MemberLoginPage")
            {
                // These downloads are neither awaited nor wrapped in this method's try, so
                // navigation happens at once and their exceptions do not reach the catch below.
                _ = Task.Run(() => _apiService.MediaApisAsync());

                _ = Task.Run(async () =>
                {
                    var articleRootData = await _apiService.ArticleApisAsync();
                    await _articleDataService.DatabaseValidation(articleRootData);

                    var popularRootData = await _apiService.PopularApisAsync();
                    await _popularDataService.DatabaseValidation(popularRootData);
                });
            }
            else if (pageToNavigate == "HomePage")
            {
                // Articles and popular items are awaited here, so they are stored before the home
                // page opens. Products and documents load afterwards in the background.
                var articleRootData = await _apiService.ArticleApisAsync();
                await _articleDataService.DatabaseValidation(articleRootData);

                var popularRootData = await _apiService.PopularApisAsync();
                await _popularDataService.DatabaseValidation(popularRootData);
                _ = Task.Run(async () =>
                {
                    try
                    {
                        var productRootData = await _apiService.ProductApisAsync();


                        // The round trip through a date-only string drops the time, so today is
                        // local midnight. A product expiring at 00:00 today is filtered out, while
                        // one expiring at 10:00 today is kept.
                        var todayString = DateTime.Now.ToString("yyyyMMdd");
                        var today =
                            DateTime.ParseExact(todayString, "yyyyMMdd",
                                null); //parsing for comparison purpose for linq query
                        var displayRefNameList = productRootData.ProductList
                            .Where(p => p.expiryDate > today)
                            .Select(p => p.displayReference).ToList();
                        var documentData = await _apiService.DocumentApisAsync(displayRefNameList);

                        await _prodDocDataService.DatabaseValidation(productRootData, documentData.ToList());
                    }
                    catch (Exception ex)
                    {
                        // This task has its own catch because exceptions thrown here would not
                        // reach the outer one.
                        await _errorLog.InsertErrorLogAsync(ex, GetType().Name + " Membership Task",
                            "InitializeData");
                    }
                });

                await Shell.Current.GoToAsync(nameof(HomePage));
                // Returns so that the shared navigation below runs only for the landing and member
                // login pages.
                return;
            }

            // ConfigureAwait(false) lets the continuation run off the UI thread, which is fine
            // because nothing follows the navigation.
            await Shell.Current.GoToAsync(pageToNavigate).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "InitializeData");
        }
    }
}
