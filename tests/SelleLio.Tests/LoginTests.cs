using SelleLio.ViewModels;
using SelleLio.Views;
using Xamarin.Forms;
using Xunit;
using static SelleLio.Tests.Driver;

namespace SelleLio.Tests
{
    public class LoginTests
    {
        [Fact]
        public void StartShowsLoginPageWhoseLoginNeedsBothFields()
        {
            Start();
            var login = WaitFor<LoginPage>();
            Assert.IsType<LoginPageViewModel>(login.BindingContext);

            var loginButton = Button(login, "Login");
            WaitUntil(() => login.FindByName<Entry>("txtUserName").IsEnabled, "the credential form");
            login.FindByName<Entry>("txtPassword").Text = "secret";
            Assert.False(loginButton.IsEnabled);

            login.FindByName<Entry>("txtUserName").Text = "doctor";
            Assert.True(loginButton.IsEnabled);
        }
    }
}
