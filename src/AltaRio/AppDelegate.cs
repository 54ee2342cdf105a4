/*
 * Acts as the Cocoa application delegate. The constructor creates the licensing helper, records
 * itself as the static instance and starts usage metrics. When launching finishes it sets up
 * networking, wires the Accounts menu item and opens the dashboard. The accounts window is built
 * from the dashboard's user settings and shown as a sheet on the dashboard window, so
 * OpenDashboard must have run before OpenAccountsWindow. The static Close flag decides whether
 * quitting follows the closing of the last window.
 */
using AppKit;
using Foundation;
using System;
using CaldeLix.Mac;
using AltaRio.Core.Licensing;
using System.Net;
using AltaRio.Core.User;

namespace AltaRio
{
    [Register("AppDelegate")]
    public partial class AppDelegate : NSApplicationDelegate
    {
        DashboardWindowController dashBoardWindowController;
        CaldeLix.Mac.AccountsController _accountsController;
        private LicensingHelper _licensingHelper;
        private License _license;

        /// <summary>
        /// False until Close is called; read by ApplicationShouldTerminateAfterLastWindowClosed.
        /// </summary>
        private static bool _close;
        /// <summary>
        /// Set by the constructor, so a later AppDelegate instance would replace it.
        /// </summary>
        private static AppDelegate _instance;
        public static AppDelegate Instance
        {
            get { return _instance; }
        }

        public LicensingHelper LicensingHelper
        {
            get { return _licensingHelper; }
        }

        public License License
        {
            get { return _license; }
        }

        public AppDelegate()
		{
            _licensingHelper = new LicensingHelper();

            _instance = this;

            UsageMetrics.Start();
        }

        /// <summary>
        /// Does not end the app by itself: it stops metrics and sets the flag, so the app quits
        /// only when its last window is then closed.
        /// </summary>
        public static void Close()
        {
            UsageMetrics.Stop(false);

            _close = true;
        }

        [Export("applicationDidFinishLaunching:")]
        public void DidFinishLaunching(NSNotification notification)
        {
            AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;

            // For TLS 1.2 support
            ServicePointManager.Expect100Continue = true;
            // Assigning rather than combining flags leaves TLS 1.2 as the only protocol for
            // ServicePointManager connections made after this point.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            AccountsMenuItem.Activated += OpenAccounts;

            OpenDashboard();
        }

        void HandleUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            bool isBackgroundThread = System.Threading.Thread.CurrentThread.IsThreadPoolThread;
        }

        private void OpenAccounts(object sender, EventArgs e)
        {
            OpenAccountsWindow(string.Empty);
        }

        /// <summary>
        /// An empty tab leaves the controller on whatever tab it opens with; the menu handler
        /// always passes empty.
        /// </summary>
        public void OpenAccountsWindow(string tab)
        {
            // Made at each opening with the dashboard's current user settings, so the dashboard
            // must already be open.
            _accountsController = new CaldeLix.Mac.AccountsController(dashBoardWindowController.UserSettings);

            _accountsController.Window.Center();

            if (!string.IsNullOrEmpty(tab))
            {
                _accountsController.SetTab(tab);
            }

            NSApplication.SharedApplication.BeginSheet(_accountsController.Window, dashBoardWindowController.Window);
            // RunModalForWindow blocks until the modal session is stopped, so EndSheet and
            // OrderOut run only after the user leaves the accounts window.
            NSApplication.SharedApplication.RunModalForWindow(_accountsController.Window);
            NSApplication.SharedApplication.EndSheet(_accountsController.Window);

            _accountsController.Window.OrderOut(this);
        }

        internal void OpenDashboard()
        {
            // Each call makes a new controller and replaces the stored reference; the accounts
            // window then attaches to the newest dashboard.
            dashBoardWindowController = new DashboardWindowController(_licensingHelper);

            dashBoardWindowController.Window.MakeKeyAndOrderFront(this);
            dashBoardWindowController.Window.Center();
        }

        public static bool ValidateCert(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            HttpWebRequest request = sender as HttpWebRequest;
            if (request != null)
            {
                if (request.Host == "host_name_to_skip_validation")
                {
                    return true;
                }
            }

            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Returns the Close flag, so closing every window keeps the app running until Close has
        /// been called.
        /// </summary>
        public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
        {
            return _close;
        }
    }
}
