using System;
using System.IO;
using System.Linq;
using LmsServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Phone;
using SkiaSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LMSMobile.Tests
{
    /// <summary>
    /// One run of the app as a user meets it: a fresh LmsServer on a free loopback port, and the
    /// app started from its launcher on a Device whose data folder is new.
    /// </summary>
    public sealed class AppRun : IDisposable
    {
        public readonly WebApplication Server;
        public readonly Store Store;
        public readonly string DataFolder = Directory.CreateTempSubdirectory("lmsdevice").FullName;
        public Device Device { get; private set; }

        public AppRun()
        {
            Server = LmsServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            Server.StartAsync().GetAwaiter().GetResult();
            Store = Server.Services.GetRequiredService<Store>();
            Environment.SetEnvironmentVariable("LMS_COUNTRY_SERVICE", Server.Urls.First() + "/");
            Start();
        }

        /// <summary>Starts the app again on the same data folder, as a user reopens it.</summary>
        public void Start()
        {
            Device?.Dispose();
            Device = Device.Start(typeof(MainActivity).Assembly, DataFolder);
        }

        /// <summary>A photo for the camera to take: a small JPEG in the data folder.</summary>
        public string Jpeg()
        {
            var path = Path.Combine(DataFolder, "photo.jpg");
            using var bitmap = new SKBitmap(64, 48);
            bitmap.Erase(SKColors.SaddleBrown);
            using var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90);
            File.WriteAllBytes(path, data.ToArray());
            return path;
        }

        /// <summary>In the open log-spec dialog: the principal (null keeps the one the screen chose), then Radiata, grade, length, UT, JAS, then its positive button.</summary>
        public void PickSpec(string principal = "Tasman Forest Products", string grade = "A", string length = "12.1/12")
        {
            if (principal != null) Device.Pick("Spinner#1", principal);
            Device.Pick("Spinner#2", "Radiata");
            Device.Pick("Spinner#3", grade);
            Device.Pick("Spinner#4", length);
            Device.Pick("Spinner#5", "UT");
            Device.Pick("Spinner#6", "JAS");
            Device.DialogButton("positive");
        }

        public string Screen => Device.Top?.GetType().Name;
        public string Show() => Device.Show();

        public void Login(string user, string password)
        {
            Device.Pick("spinner_te2", "New Zealand");
            Device.Type("edt1", user);
            Device.Type("edt2", password);
            Device.Tap("Button#1");
        }

        /// <summary>Logs in and opens item menuItem of the menu under main-menu item mainItem.</summary>
        public static AppRun Menu(int mainItem, int menuItem, string user = "scaler", string password = "scaler2024")
        {
            var run = new AppRun();
            run.Login(user, password);
            run.Device.Tap("lstmainitem", mainItem);
            run.Device.Tap("lstmenuitem", menuItem);
            return run;
        }

        /// <summary>Opens the side drawer and taps its item n (0 Change location, 1 Change password, 2 Settings, 3 Logout).</summary>
        public void Drawer(int item)
        {
            Device.Tap("btnnav");
            Device.Tap("lstmenu", item);
        }

        /// <summary>The texts of the rows of a list on the screen.</summary>
        public string[] Rows(string list) => Device.Show().Split('\n')
            .SkipWhile(l => !l.TrimStart().StartsWith(list + " ")).Skip(1)
            .TakeWhile(l => l.TrimStart().StartsWith("[")).Select(l => l.Substring(l.IndexOf(']') + 2).TrimEnd()).ToArray();

        public void Dispose()
        {
            Device.Dispose();
            Server.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)Server).Dispose();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
            Assert.Empty(Device.Crashes);
        }
    }
}
