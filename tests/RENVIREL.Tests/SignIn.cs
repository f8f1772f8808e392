// A first start of the app, then the member signs in on the login page as a user would; or what
// the login page keeps after a sign-in, stored without the page.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using PhoneHost;
using RENVIREL.Interfaces;
using RENVIREL.ViewModels;
using RENVIREL.Views;
using Xunit;

namespace RENVIREL.Tests;

static class SignIn
{
    /// <summary>Leaves the session and the downloaded data in dataDir; returns the first start's session.</summary>
    public static HostSession OnTheLoginPage(string dataDir, string userName = "jsmith", string password = "Renvirel#2024")
    {
        var session = HostSession.Start(dataDir);
        SecureStorage.SetAsync("RegionId", "uk").Wait();   // as choosing the country does
        session.OnUi(() => Shell.Current.GoToAsync("MemberLoginPage"));
        session.Settle();
        session.OnUi(() =>
        {
            var vm = (MemberLoginVM)session.CurrentPage.BindingContext;
            vm.Username = userName;
            vm.Password = password;
            vm.GoToNextPage.Execute(null);
            return 0;
        });
        session.Settle();
        Assert.IsType<GetStartedPage>(session.CurrentPage);
        return session;
    }

    /// <summary>A member who signed in earlier: the content, the login row, the session, the region and the flags stored.</summary>
    public static async Task KeptByTheLoginPageAsync(string dataDir, string region = "uk")
    {
        DeviceServices.Install(dataDir);
        var services = MauiProgram.CreateMauiApp().Services;
        await services.GetRequiredService<ICustomDataService>().InitializeDatabaseAsync();
        var api = services.GetRequiredService<IApiService>();
        Assert.True(await services.GetRequiredService<IContentDataService>().DatabaseValidation(await api.ContentApisAsync()));
        var login = await api.LoginApiAsync("jsmith", "Renvirel#2024");
        await services.GetRequiredService<ICommonRepo>().InsertDataAsync(login);
        await SecureStorage.SetAsync("LoginSessionGuid", login.SessionGuid);
        await SecureStorage.SetAsync("RegionId", region);
        Preferences.Set("loginflag", "jsmith");
        Preferences.Set("IsLoggedIn", true);
    }
}
