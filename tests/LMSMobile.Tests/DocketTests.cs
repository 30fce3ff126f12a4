using System;
using System.IO;
using System.Linq;
using LmsServer;
using SkiaSharp;
using Xunit;

namespace LMSMobile.Tests
{
    /// <summary>The docket jobs (main menu 2), from the launcher through the Device against LmsServer.</summary>
    public class DocketTests
    {
        /// <summary>Logs in and opens the docket menu.</summary>
        static AppRun Docket(string user, string password)
        {
            var run = new AppRun();
            run.Login(user, password);
            run.Device.Tap("lstmainitem", 1);
            Assert.Equal("Docket_DocketMenuActivity", run.Screen);
            return run;
        }

        /// <summary>A photo for the camera to take.</summary>
        static string Jpeg(AppRun run)
        {
            var path = Path.Combine(run.DataFolder, "packet.jpg");
            using var bitmap = new SKBitmap(64, 48);
            bitmap.Erase(SKColors.SaddleBrown);
            using var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90);
            File.WriteAllBytes(path, data.ToArray());
            return path;
        }

        /// <summary>Chooses species, grade, length, treatment and unit in the open log-spec dialog, then Select.</summary>
        static void PickSpec(AppRun run, string grade, string length)
        {
            run.Device.Pick("Spinner#2", "Radiata");
            run.Device.Pick("Spinner#3", grade);
            run.Device.Pick("Spinner#4", length);
            run.Device.Pick("Spinner#5", "UT");
            run.Device.Pick("Spinner#6", "JAS");
            run.Device.DialogButton("positive");
        }

        /// <summary>Fills the add-docket form: number, principal and its spec, yard, row, count (rate from the spec).</summary>
        static void FillDocket(AppRun run, string number, string yard, string row, string count)
        {
            run.Device.Type("txtDocketnumber", number);
            run.Device.Pick("cmbPrincipal", "Tasman Forest Products");
            PickSpec(run, "A", "12.1/12");
            run.Device.Pick("cmbYard", yard);
            run.Device.Pick("cmbRow", row);
            run.Device.Type("txtLogCount", count);
        }

        [Fact]
        public void AddTruckDocketAtTheDepotThenAllocateItsTickets()
        {
            using var run = Docket("depot", "depot2024");
            run.Device.Tap("lstMenu", 1);
            Assert.Contains("[positive] Log into depot", run.Show());
            run.Device.DialogButton("positive");
            Assert.Equal("Docket_AddTruckDocketActivity", run.Screen);
            FillDocket(run, "d-7100", "Depot Yard", "D1", "4");
            Assert.Contains("txtScaleRate EditText \"100\"", run.Show());
            run.Device.Tap("Button#1");
            Assert.Equal(new[] { "Docket created successfully" }, run.Device.Toasts);

            Assert.Equal("Docket_AllocateTicketsActivity", run.Screen);
            Assert.Contains("lblreqticket TextView \"Required: 4\"", run.Show());
            run.Device.Scan("txtfirstticket", "7000401");
            Assert.Contains("txtsecondticket EditText \"7000404\"", run.Show());
            run.Device.Tap("Button#1");
            Assert.Equal(new[] { "D7100 tickets allocated" }, run.Device.Toasts);
            Assert.Equal("Docket_DocketMenuActivity", run.Screen);

            var docket = run.Store.Dockets.Single(d => d.DocketNumber == "D7100");
            Assert.Equal((2, 1, 4, 1f, 6), (docket.LocationID, docket.TransportModeId, docket.LogCount, docket.ScaleRate, docket.RowID));
            Assert.Equal(new[] { "7000401", "7000402", "7000403", "7000404" },
                run.Store.DocketLogs(docket.ID).Select(l => l.StatusID == 1 ? l.Barcode : "?").ToArray());
        }
    }
}
