/*
 * Checks that each main-menu entry routes to its activity and that each submenu lists its expected
 * items for the user who is logged in. Open taps a main-menu index and asserts the screen that
 * results. Start restarts the app so another user can log in within the same run. The scaler and
 * depot logins get different docket and rail menus, and for the inspector and stevedore logins
 * entry 0 leads to a different screen.
 */
using Xunit;

namespace LMSMobile.Tests
{
    /// <summary>Each main-menu item opens its screen, and each menu screen lists its items.</summary>
    public class MenuTests
    {
        static void Open(AppRun run, int item, string screen)
        {
            run.Device.Tap("lstmainitem", item);
            Assert.Equal(screen, run.Screen);
        }

        [Fact]
        public void EachMainMenuItemOpensItsScreen()
        {
            using var run = new AppRun();
            run.Login("scaler", "scaler2024");
            string[] screens = { "Scale_ScaleMenuActivity", "Docket_DocketMenuActivity", "Yard_YardMenuActivity", "Container_ContainerMenuActivity", "Rail_RailMenuActivity", "Scale_LoglookupActivity", "Stos_SelectJobActivity" };
            // The screens array is in main-menu index order. Back after each entry must return to
            // MainMenuActivity before the next index is tapped.
            for (int i = 0; i < screens.Length; i++)
            {
                Open(run, i, screens[i]);
                run.Device.Back();
                Assert.Equal("MainMenuActivity", run.Screen);
            }

            // After Start a new login rebuilds the main menu, and here entry 0 opens the user's
            // own job screen instead of the scale menu.
            run.Start();
            run.Login("inspector", "inspect2024");
            Open(run, 0, "InspectionOrdersActivity");
            run.Start();
            run.Login("stevedore", "steve2024");
            Open(run, 0, "Stos_SelectJobActivity");
        }

        [Fact]
        public void EachMenuScreenListsItsItems()
        {
            using var run = new AppRun();
            run.Login("scaler", "scaler2024");
            Open(run, 0, "Scale_ScaleMenuActivity");
            Assert.Equal(new[] { "Start scaling", "Length check", "Log lookup" }, run.Rows("listpanel"));
            run.Device.Back();
            Open(run, 1, "Docket_DocketMenuActivity");
            Assert.Equal(new[] { "View photo", "Add truck docket", "Add row docket", "Edit barcode", "Regrade", "QR dispatched docket" }, run.Rows("lstMenu"));
            run.Device.Back();
            Open(run, 2, "Yard_YardMenuActivity");
            // The yard menu has eight entries. Entries 1 and 3 open submenus in the same
            // lstmenuitem list, and Back returns from each submenu to the yard menu.
            Assert.Equal(8, run.Rows("lstmenuitem").Length);
            run.Device.Tap("lstmenuitem", 1);
            Assert.Equal(new[] { "Add row", "Set", "Close" }, run.Rows("lstmenuitem"));
            run.Device.Back();
            run.Device.Tap("lstmenuitem", 3);
            Assert.Equal(new[] { "QC whole log", "QC log", "QC Check scale", "Reject/unreject", "Change log spec" }, run.Rows("lstmenuitem"));
            run.Device.Back();
            // Two Backs leave the yard submenu level and then the yard menu.
            run.Device.Back();
            Open(run, 3, "Container_ContainerMenuActivity");
            Assert.Equal(new[] { "Receive", "Edit", "Inspect", "Seal", "Task" }, run.Rows("lstmenuitem"));
            run.Device.Back();
            Open(run, 4, "Rail_RailMenuActivity");
            Assert.Equal(new[] { "Docket to empty packet", "Manifest collect", "Receive wagon" }, run.Rows("lstRaillmenuitem"));
        }

        [Fact]
        public void MenusFollowTheLocationFlags()
        {
            using var run = new AppRun();
            run.Login("depot", "depot2024");
            Open(run, 1, "Docket_DocketMenuActivity");
            // For the depot login the docket menu drops two of the scaler's six items, and the
            // rail menu offers a different set of three.
            Assert.Equal(new[] { "View photo", "Add truck docket", "Edit barcode", "Regrade" }, run.Rows("lstMenu"));
            run.Device.Back();
            Open(run, 4, "Rail_RailMenuActivity");
            Assert.Equal(new[] { "Manage rakes", "Docket", "Manifest dispatch" }, run.Rows("lstRaillmenuitem"));
        }
    }
}
