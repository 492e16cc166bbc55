// Boots the app as example/ does (the host's start), against the stand-in server started for the test run,
// and does the user's touches on the device stand-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Quasarel.AppDonneur.Core;
using Quasarel.TextDevice;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Quasarel.AppDonneur.Tests
{
    public static class AppHost
    {
        static readonly int port = FreePort();
        static Process server;
        static bool platform;

        public static string ServerUrl => $"http://127.0.0.1:{port}";

        /// <summary>What the stand-in server printed (what it keeps of what the app writes).</summary>
        public static readonly List<string> ServerLog = new List<string>();

        /// <summary>The app picks its addresses once a process: point them at the stand-in server before any test runs.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void PointAtServer() => Environment.SetEnvironmentVariable("QUASAREL_SERVER", ServerUrl);

        /// <summary>(Re)starts the stand-in server with these extra arguments (e.g. --status:InMaintenance=true).</summary>
        public static void StartServer(params string[] args)
        {
            StopServer();
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "QuasarelAppDonneur.sln"))) root = Path.GetDirectoryName(root);
            var config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
            var dll = Path.Combine(root, "stubs", "Server", "bin", config, "net10.0", "Server.dll");
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in new[] { dll, "--urls", ServerUrl }.Concat(args)) info.ArgumentList.Add(a);
            server = Process.Start(info);
            server.OutputDataReceived += (s, e) => { lock (ServerLog) ServerLog.Add(e.Data); };
            server.BeginOutputReadLine();
            using (var http = new HttpClient())
                for (int i = 0; ; i++)
                {
                    try { http.GetAsync(ServerUrl + "/mustupgrade/api/status/AppMobile/Android").Wait(); return; }
                    catch when (i < 100) { Thread.Sleep(100); }
                }
        }

        /// <summary>Stops the stand-in server: the app is offline until StartServer.</summary>
        public static void StopServer()
        {
            if (server == null) return;
            server.Kill();
            server.WaitForExit();
            server = null;
        }

        /// <summary>Starts the app as MainActivity.OnCreate does, on a fresh device (no data kept); returns the first settled screen.</summary>
        public static string Start(string deeplink = null, bool consent = true)
        {
            if (server == null) StartServer();
            Environment.SetEnvironmentVariable("QUASAREL_SERVER", ServerUrl);
            var data = Path.Combine(Path.GetTempPath(), "quasarel-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("QUASAREL_DATA", data);
            if (!platform)
            {
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("fr-FR");
                Platform.Init();
                MediaManager.CrossMediaManager.Current.Init();
                TextScreen.Popups = () => PopupNavigation.Instance.PopupStack;
                Touch.PopPopup = () => PopupNavigation.Instance.PopAsync();
                AppDomain.CurrentDomain.ProcessExit += (s, e) => StopServer();
                platform = true;
            }
            Platform.Outside.Clear();
            UiThread.Run(() =>
            {
                while (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.Instance.PopAsync().Wait();
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("fr-FR");
                var app = new App(DeviceServices.RegisterSpecific, deeplink == null ? null : new Uri(deeplink));
                Application.Current = app;
                app.SendStart();
            });
            var screen = Touch.Settle();
            if (consent && screen.Contains("Tout accepter")) screen = Do("tap Tout accepter");
            return screen;
        }

        /// <summary>One touch, as the device takes it from its input; returns the settled screen after it (with what it answered).</summary>
        public static string Do(string touch)
        {
            var answer = Touch.Command(touch);
            return (answer == null ? "" : answer + "\n") + Touch.Settle();
        }

        /// <summary>The settled screen once it shows this text (at most 15 s).</summary>
        public static string Until(string text)
        {
            string screen = null;
            for (var end = DateTime.Now.AddSeconds(15); DateTime.Now < end; Thread.Sleep(200))
                if ((screen = Touch.Settle()).Contains(text)) break;
            return screen;
        }

        /// <summary>Starts the app, opens the sign-in screen from the header's profile icon in the menu tab and signs in on the
        /// browser's page with what the donor types there; returns the profile's screen.</summary>
        public static string SignIn(string form = "username=1042QSRL&password=Claire-2026")
        {
            Start();
            Do("tap Menu");
            Do("tap ic_mon_profil");
            DeviceServices.BrowserForm = form;
            Do("tap Se connecter");
            return Until("Mes dons");
        }

        /// <summary>What the app handed to the rest of the device (browser, share sheet, mail, notifications...).</summary>
        public static string Outside() { lock (Platform.Outside) return string.Join("\n", Platform.Outside); }

        static int FreePort()
        {
            var l = new TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int p = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }
    }
}
