// A first start of the app, then the member signs in on the login page as a user would.
using Microsoft.Maui.Storage;
using PhoneHost;
using RENVIREL.ViewModels;
using RENVIREL.Views;
using Xunit;

namespace RENVIREL.Tests;

static class SignIn
{
    /// <summary>Leaves the session and the downloaded data in dataDir; returns the first start's session.</summary>
    public static HostSession OnTheLoginPage(string dataDir)
    {
        var session = HostSession.Start(dataDir);
        SecureStorage.SetAsync("RegionId", "uk").Wait();   // as choosing the country does
        session.OnUi(() => Shell.Current.GoToAsync("MemberLoginPage"));
        session.Settle();
        session.OnUi(() =>
        {
            var vm = (MemberLoginVM)session.CurrentPage.BindingContext;
            vm.Username = "jsmith";
            vm.Password = "Renvirel#2024";
            vm.GoToNextPage.Execute(null);
            return 0;
        });
        session.Settle();
        Assert.IsType<GetStartedPage>(session.CurrentPage);
        return session;
    }
}
