using System;
using System.IO;
using System.Reflection;
using AltaRio.Core.Licensing;
using AltaRio.Core.User;
using AppKit;
using Foundation;

namespace AltaRio.Tests
{
    /// <summary>
    /// Drives the app on the AppKit stand-in: the program's own start, or the dashboard behind the
    /// licence gate as DESIGN.md section 7 says (nib loaded with LoadNib, a License built here,
    /// LoadAndEnable called by reflection).
    /// </summary>
    public class App
    {
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        public DashboardWindowController Dashboard { get; private set; }

        public LicensingHelper Licensing { get; private set; }

        /// <summary>The dashboard's URL list.</summary>
        public System.Collections.Generic.List<string> Urls => ((UrlTableViewDataSource)typeof(DashboardWindowController).GetField("_data", Private).GetValue(Dashboard)).Urls;

        /// <summary>Opens the dashboard of a licensed user, with the saved settings changed first by <paramref name="change"/>.</summary>
        public static App Open(Action<UserSettings> change = null)
        {
            TestEnvironment.Start();
            UserSettings settings = UserSettings.Load();
            settings.PreviouslyInstalled = true;
            change?.Invoke(settings);
            UserSettings.Save(settings);

            NSApplication.Init();
            var app = new App
            {
                Licensing = new LicensingHelper { License = new License { IsValid = true, LicenseType = LicenseType.Standard, Name = "Tester" } },
                Dashboard = new DashboardWindowController(IntPtr.Zero),
            };
            typeof(DashboardWindowController).GetField("licensingHelper", Private).SetValue(app.Dashboard, app.Licensing);
            NSBundle.MainBundle.LoadNib("DashboardWindow", app.Dashboard);

            var appDelegate = new AppDelegate();
            typeof(AppDelegate).GetField("dashBoardWindowController", Private).SetValue(appDelegate, app.Dashboard);
            NSApplication.SharedApplication.Delegate = appDelegate;

            typeof(DashboardWindowController).GetMethod("LoadAndEnable", Private).Invoke(app.Dashboard, null);
            typeof(DashboardWindowController).GetMethod("ResyncLicenseControls", Private).Invoke(app.Dashboard, null);
            app.Dashboard.Window.MakeKeyAndOrderFront(app.Dashboard);
            return app;
        }

        /// <summary>Runs the program's own start (MainClass.Main) with these actions as its input.</summary>
        public static string Start(params string[] actions)
        {
            TestEnvironment.Start();
            return Run(() => typeof(AppDelegate).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }), actions);
        }

        /// <summary>Feeds the actions, one a line, to the run loop until they end; returns what was printed.</summary>
        public string Do(params string[] actions)
        {
            return Run(() => NSApplication.SharedApplication.Run(), actions);
        }

        static string Run(Action loop, string[] actions)
        {
            var output = new StringWriter();
            WindowServer.Output = output;
            WindowServer.Input = new StringReader(string.Join("\n", actions) + "\n");
            loop();
            return output.ToString();
        }
    }
}
