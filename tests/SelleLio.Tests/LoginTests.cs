/*
 * Exercises sign-in from a fresh start: the login form's field rules, the clear icon on the native
 * user-name field, and the update prompt. It also covers password, two-factor and recovery-code
 * sign-in, refused sign-ins, the biometric opt-in and the forgot-password link. Each test goes
 * through the Driver helpers and checks the resulting page or alert. The web API store is read for
 * logged activity and saved tokens, and a test that changes the store's version restores it in
 * finally.
 */
using System.Linq;
using Android.OS;
using Android.Views;
using SelleLio.ViewModels;
using SelleLio.Views;
using WebApi;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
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

            // The Login button is read once and checked twice. It stays disabled with only a
            // password and becomes enabled once a user name is also typed.
            var loginButton = Button(login, "Login");
            // The user-name entry starts disabled, so the test waits for it before typing.
            WaitUntil(() => login.FindByName<Entry>("txtUserName").IsEnabled, "the credential form");
            Assert.True(login.FindByName<Entry>("txtUserName").IsVisible);
            Type(login.FindByName<Entry>("txtPassword"), "secret");
            Assert.False(loginButton.IsEnabled);

            Type(login.FindByName<Entry>("txtUserName"), "doctor");
            Assert.True(loginButton.IsEnabled);
        }

        [Fact]
        public void ClearIconOfTheUserNameEmptiesIt()
        {
            Start();
            var userName = WaitFor<LoginPage>().FindByName<Entry>("txtUserName");
            WaitUntil(() => userName.IsEnabled, "the credential form");
            Type(userName, "amorgan");
            // The clear icon exists only on the native Android EditText, reached through the
            // renderer. Index 2 of its compound drawables is the right-hand one, which is present
            // while the field has text.
            var native = ((EntryRenderer)Platform.GetRenderer(userName)).Control;
            Assert.NotNull(native.GetCompoundDrawables()[2]);

            // Sends an up touch 10 pixels left of the field's right edge, on the main looper, so
            // it lands on the icon. Afterwards the text is empty and the icon is gone.
            Looper.MainLooper.Send(_ => native.DispatchTouchEvent(new MotionEvent { Action = MotionEventActions.Up, RawX = native.Right - 10 }), null);
            Assert.Equal("", userName.Text);
            Assert.Null(native.GetCompoundDrawables()[2]);
        }

        [Fact]
        public void NewerStoreVersionPromptsForTheUpdateAndOpensTheStore()
        {
            // Raising the store's version makes Start show UpdatePage. The finally block puts the
            // seeded value back for the other tests.
            WebApiServer.Store.StoreVersion = "1.1.0";
            try
            {
                Start();
                var update = WaitFor<UpdatePage>();
                Tap(Button(update, "Update Now"));
                WaitUntil(() => Launcher.Opened.Any(uri => uri == "market://details?id=com.example.SelleLio"), "the store");
            }
            finally
            {
                WebApiServer.Store.StoreVersion = "1.0.0";
            }
        }

        [Fact]
        public void PasswordSignInOpensTheMainPageAndLogsTheActivity()
        {
            SignIn("amorgan");
            WaitFor<MainPage>();
            // The sign-in is logged for user id 1, the account used here.
            Assert.Contains(WebApiServer.Store.ActivityLog, a => a.UserId == 1 && a.Action == "LoggedIn");
        }

        [Fact]
        public void WrongPasswordShowsLoginFailure()
        {
            SignIn("amorgan", "wrong");
            WaitForAlert("Login failure");
            Assert.IsType<LoginPage>(Top);
        }

        [Fact]
        public void UserWithoutMobileAccessIsRefused()
        {
            SignIn("cnurse");
            // This account is refused with a permission alert and stays on LoginPage.
            WaitForAlert("Permission Error");
            Assert.IsType<LoginPage>(Top);
        }

        [Fact]
        public void TwoFactorUserIsAskedForTheCodeThenSignsInWithIt()
        {
            var login = SignIn("bcarter");
            var code = login.FindByName<Entry>("txtTwoFactorCode");
            WaitUntil(() => code.IsVisible, "the two-factor code");
            // A code containing a letter keeps Login disabled; six digits enable it.
            Type(code, "24681a");
            Assert.False(Button(login, "Login").IsEnabled);
            Type(code, "246810");
            // The reply is queued before the tap, for the question asked during sign-in.
            Answer("No");
            Tap(Button(login, "Login"));
            WaitFor<MainPage>();
        }

        [Fact]
        public void WrongTwoFactorCodeShowsLoginFailure()
        {
            var login = SignIn("bcarter");
            var code = login.FindByName<Entry>("txtTwoFactorCode");
            WaitUntil(() => code.IsVisible, "the two-factor code");
            Type(code, "111111");
            Tap(Button(login, "Login"));
            WaitForAlert("Login failure");
        }

        [Fact]
        public void RecoveryCodeSignsIn()
        {
            var login = SignIn("bcarter");
            WaitUntil(() => login.FindByName<Entry>("txtTwoFactorCode").IsVisible, "the two-factor code");
            ((LoginPageViewModel)login.BindingContext).UseRecoveryCodeCommand.Execute();
            // The recovery entry is reached by executing the view model's command directly. The
            // code then goes into that entry instead of the six-digit one.
            Type(login.FindByName<Entry>("txtTwoFactorRecoveryCode"), "RC4T8W1Z");
            Answer("No");
            Tap(Button(login, "Login"));
            WaitFor<MainPage>();
        }

        [Fact]
        public void OptingInToBiometricsSignsInWithTheTokenAtTheNextStart()
        {
            SignIn("amorgan", biometrics: "Yes");
            WaitFor<MainPage>();
            // Opting in stores a token for user 1 on the server. Start with keepDevice keeps the
            // device state, so the next start reaches MainPage without typing credentials.
            WaitUntil(() => WebApiServer.Store.Tokens.ContainsValue(1), "the saved token");

            Start(keepDevice: true);
            WaitFor<MainPage>();
        }

        [Fact]
        public void ForgotPasswordOpensTheResetPage()
        {
            Start();
            var login = WaitFor<LoginPage>();
            // The link is a Label whose first gesture recognizer carries the command. Executing
            // that command opens an address ending in reset-password through the launcher.
            var link = Find<Label>(login, l => l.Text == "Forgot password?");
            ((TapGestureRecognizer)link.GestureRecognizers[0]).Command.Execute(null);
            WaitUntil(() => Launcher.Opened.Any(uri => uri.EndsWith("reset-password")), "the reset page");
        }
    }
}
