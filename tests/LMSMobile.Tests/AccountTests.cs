/*
 * Drives the account screens end to end, with one fresh AppRun per test so no test sees another's
 * users, sessions or data folder. Each test acts through the Device by view name and then checks
 * the screen type, the text dump, toasts and sounds, or the server's Store directly. AppRun.Login
 * picks the country before it types the credentials and taps the first button. Start reopens the
 * app on the same data folder, so files the app wrote survive while its screen stack is rebuilt.
 * Disposing the run also fails the test if the Device recorded a crash.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace LMSMobile.Tests
{
    /// <summary>The account jobs, from the launcher through the Device against LmsServer.</summary>
    public class AccountTests
    {
        [Fact]
        public void LoginOpensTheMenuOfTheEmployerTypeAndRemembersTheCountry()
        {
            using var run = new AppRun();
            run.Login("scaler", "scaler2024");
            // The menu rows follow the employer type of the user: this account sees seven entries,
            // while the inspector and stevedore accounts further down see one each.
            Assert.Equal("MainMenuActivity", run.Screen);
            Assert.Equal(new[] { "Scale", "Docket", "Package", "Container", "Rail", "Logs", "Manifest" }, run.Rows("lstmainitem"));
            // The country is stored as the bare name with no trailing newline, because ReadAllText
            // must equal the name exactly.
            Assert.Equal("New Zealand", File.ReadAllText(Path.Combine(run.DataFolder, "country.txt")));

            // After the restart, the country spinner is restored from country.txt. That is why the
            // next login types the credentials directly and skips the Pick that Login would do.
            run.Start();
            Assert.Contains("spinner_te2 Spinner = \"New Zealand\"", run.Show());
            run.Device.Type("edt1", "inspector");
            run.Device.Type("edt2", "inspect2024");
            run.Device.Tap("Button#1");
            Assert.Equal(new[] { "Inspection" }, run.Rows("lstmainitem"));

            run.Start();
            // Login picks the same country again, which only repeats the restored value.
            run.Login("stevedore", "steve2024");
            Assert.Equal(new[] { "STOS" }, run.Rows("lstmainitem"));
        }

        [Fact]
        public void AScanOfUserAndPasswordLogsIn()
        {
            using var run = new AppRun();
            run.Device.Pick("spinner_te2", "New Zealand");
            // One scan of user and password joined by a slash logs in without a tap on the button.
            // The country still has to be picked first.
            run.Device.Scan("edt1", "depot/ndepot2024");
            Assert.Equal("MainMenuActivity", run.Screen);
            // The main menu header shows the user's location, so a substring of the dump is enough
            // to check it.
            Assert.Contains("Rotorua Depot", run.Show());
        }

        [Fact]
        public void EachLoginErrorShowsItsMessage()
        {
            using var run = new AppRun();
            // Each call expects exactly one toast and one error sound while the same run keeps
            // going. This only holds if Toasts and Sounds report just the latest action, and the
            // login screen must stay on top after every failure.
            void Expect(string user, string password, string toast)
            {
                run.Device.Type("edt1", user);
                run.Device.Type("edt2", password);
                run.Device.Tap("Button#1");
                Assert.Equal("MainActivity", run.Screen);
                Assert.Equal(new[] { toast }, run.Device.Toasts);
                Assert.Equal(new[] { "error" }, run.Device.Sounds);
            }
            // The country is checked before the credentials, so even a valid user and password
            // fail while no country is picked.
            Expect("scaler", "scaler2024", "Select country");
            run.Device.Pick("spinner_te2", "New Zealand");
            Expect("", "scaler2024", "User name blank");
            Expect("scaler", "", "Password blank");
            Expect("scaler", "wrong", "Invalid credential");
            // Two accounts with correct passwords are still refused for lacking the privilege. The
            // suspended account gets the credential message with a code appended.
            Expect("denied", "denied2024", "Privilege error");
            Expect("viewer", "viewer2024", "Privilege error");
            Expect("suspended", "suspend2024", "Invalid credential 1103");
            // With the network off, valid credentials fail before any server check.
            run.Device.Network(false);
            Expect("scaler", "scaler2024", "No internet connection");
        }
    
        [Fact]
        public void ChangePasswordChangesItAndTheNextLoginTakesTheNewOne()
        {
            using var run = new AppRun();
            run.Login("scaler", "scaler2024");
            // Drawer item 1 opens the password form. The new password is in the Store as soon as
            // the form returns to the menu.
            run.Drawer(1);
            Assert.Equal("ChangePasswordActivity", run.Screen);
            run.Device.Type("txtOldpassword", "scaler2024");
            run.Device.Type("txtNewpassword", "scalerNew2025");
            run.Device.Type("txtconfirmpassword", "scalerNew2025");
            run.Device.Tap("Button#1");
            Assert.Equal("MainMenuActivity", run.Screen);
            Assert.Equal("scalerNew2025", run.Store.GetUser("scaler").Password);

            run.Start();
            // After the restart the old password is refused. The user field still holds "scaler",
            // so only the password is retyped.
            run.Device.Type("edt1", "scaler");
            run.Device.Type("edt2", "scaler2024");
            run.Device.Tap("Button#1");
            Assert.Equal(new[] { "Invalid credential" }, run.Device.Toasts);
            run.Device.Type("edt2", "scalerNew2025");
            run.Device.Tap("Button#1");
            Assert.Equal("MainMenuActivity", run.Screen);
        }

        [Fact]
        public void ChangePasswordValidatesEachField()
        {
            using var run = new AppRun();
            run.Login("scaler", "scaler2024");
            run.Drawer(1);
            void Expect(string old, string now, string confirm, string toast)
            {
                // All three fields are retyped on every call, so each case stands alone, and every
                // failure keeps the password screen open.
                run.Device.Type("txtOldpassword", old);
                run.Device.Type("txtNewpassword", now);
                run.Device.Type("txtconfirmpassword", confirm);
                run.Device.Tap("Button#1");
                Assert.Equal(new[] { toast }, run.Device.Toasts);
                Assert.Equal("ChangePasswordActivity", run.Screen);
            }
            Expect("", "scalerNew2025", "scalerNew2025", "Enter password");
            Expect("wrong", "scalerNew2025", "scalerNew2025", "Old password does not match");
            // An empty new password is reported before the empty confirm field.
            Expect("scaler2024", "", "", "Enter new password");
            // A new password equal to the old one is refused before any length check applies.
            Expect("scaler2024", "scaler2024", "scaler2024", "New password is like the old one");
            Expect("scaler2024", "scalerNew2025", "", "Enter confirm password");
            Expect("scaler2024", "scalerNew2025", "scalerNew2026", "Confirm password must match");
            // Six characters fail the length check, while the thirteen-character "scalerNew2025"
            // passes the same check.
            Expect("scaler2024", "short1", "short1", "Password length");
            // None of the refused attempts changed the stored password.
            Assert.Equal("scaler2024", run.Store.GetUser("scaler").Password);
        }

        [Fact]
        public void AnExpiredPasswordIsChangedThenTheMainMenuOpens()
        {
            using var run = new AppRun();
            // An expired password sends the user to the password form instead of the menu.
            // Changing it opens the menu and clears the expired flag in the Store.
            run.Login("expired", "expired2024");
            Assert.Equal("ChangePasswordActivity", run.Screen);
            run.Device.Type("txtOldpassword", "expired2024");
            run.Device.Type("txtNewpassword", "renewed20251");
            run.Device.Type("txtconfirmpassword", "renewed20251");
            run.Device.Tap("Button#1");
            Assert.Equal("MainMenuActivity", run.Screen);
            Assert.False(run.Store.GetUser("expired").PasswordExpired);
        }

        [Fact]
        public void ChangeLocationMovesTheUserAndTheMenuFollows()
        {
            using var run = new AppRun();
            run.Login("scaler", "scaler2024");
            // Drawer item 0 lists four locations in this order. Tapping row 3, the fourth, stores
            // location id 4, puts its name in the header and drops the Rail entry from the menu.
            run.Drawer(0);
            Assert.Equal("ChangeLocationActivity", run.Screen);
            Assert.Equal(new[] { "Mount Maunganui Port", "Rotorua Depot", "Kawerau Rail Siding", "Napier Port" }, run.Rows("lstlocations"));
            run.Device.Tap("lstlocations", 3);
            Assert.Equal("MainMenuActivity", run.Screen);
            Assert.Contains("headerRightWelcomeMessage TextView \"Napier Port\"", run.Show());
            Assert.DoesNotContain("Rail", run.Rows("lstmainitem"));
            Assert.Equal(4, run.Store.GetUser("scaler").LastLocationId);
        }

        [Fact]
        public void SettingsShowTheVersionTheTermsAndThePrivacyPolicy()
        {
            using var run = new AppRun();
            run.Login("scaler", "scaler2024");
            // The settings list maps row 0 to the version, row 1 to the terms and row 2 to the
            // privacy policy. The version view closes with Back, the terms view with its own
            // btnback button, and the policy opens as a separate activity.
            run.Drawer(2);
            run.Device.Tap("listpanel", 0);
            Assert.Contains("txtversion TextView \"Current app version 1.0\"", run.Show());
            run.Device.Back();
            run.Device.Tap("listpanel", 1);
            Assert.Contains("termtext TextView \"Terms of use placeholder.", run.Show());
            run.Device.Tap("btnback");
            run.Device.Tap("listpanel", 2);
            Assert.Equal("PrivacyPolicyActivity", run.Screen);
            Assert.Contains("txtHeaderTitle TextView \"LMS Privacy policy\"", run.Show());
        }

        [Fact]
        public void LogoutEndsTheSessionAndReturnsToLogin()
        {
            using var run = new AppRun();
            run.Login("scaler", "scaler2024");
            // The session id is read from the static MainActivity.CurrentUser right after login,
            // so the test can check that the server dropped it on logout.
            var session = MainActivity.CurrentUser.SessionID;
            run.Drawer(3);
            // The negative dialog button cancels the logout and leaves the user on the menu.
            run.Device.DialogButton("negative");
            Assert.Equal("MainMenuActivity", run.Screen);
            run.Drawer(3);
            run.Device.DialogButton("positive");
            Assert.Equal("MainActivity", run.Screen);
            // A confirmed logout clears the stack down to the single login screen.
            Assert.Single(run.Device.Stack);
            Assert.DoesNotContain(run.Store.Sessions, s => s.SessionID == session);

            run.Login("scaler", "scaler2024");
            session = MainActivity.CurrentUser.SessionID;
            // Back on the main menu raises the same logout confirmation that the drawer does.
            run.Device.Back();
            Assert.Contains("-- dialog: Logout?", run.Show());
            run.Device.DialogButton("positive");
            Assert.Equal("MainActivity", run.Screen);
            Assert.DoesNotContain(run.Store.Sessions, s => s.SessionID == session);
        }
    }
}
