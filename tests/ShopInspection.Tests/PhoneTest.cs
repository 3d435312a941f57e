using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using InspectionApi;
using Microsoft.AspNetCore.Builder;
using Rg.Plugins.Popup.Services;
using ShopInspection.Globals;
using Xamarin.Forms.Internals;
using Xunit;

namespace ShopInspection.Tests
{
    // The InspectionAppAPI stand-in, started once on a free loopback port; the app reaches it through the proxy.
    public class ApiFixture : IDisposable
    {
        public WebApplication Server;
        public string StoreFolder = Path.Combine(Path.GetTempPath(), "shopinspection-tests-store-" + Guid.NewGuid().ToString("N"));

        public ApiFixture()
        {
            // Port 0 binds a free port; the real address is known only after the start.
            Server = InspectionApiServer.Build(new[] { "--urls", "http://127.0.0.1:0" }, storeDir: StoreFolder);
            Server.StartAsync().GetAwaiter().GetResult();
            // The default proxy is process-wide, so every HttpClient the app makes reaches this
            // server.
            HttpClient.DefaultProxy = new WebProxy(Server.Urls.First());
        }

        public void Dispose()
        {
            Server.StopAsync().GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// xUnit runs the tests of one collection one at a time and shares the fixture, which the
    /// static Constants and the global proxy require.
    /// </summary>
    [CollectionDefinition("Phone")]
    public class PhoneCollection : ICollectionFixture<ApiFixture> { }

    // Starts the real App on the Phone host with a fresh data folder, as a newly installed tablet.
    [Collection("Phone")]
    public abstract class PhoneTest
    {
        protected readonly ApiFixture Api;
        protected readonly Phone.Driver Phone = new Phone.Driver();
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own folder, as a fresh
        /// install.
        /// </summary>
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "shopinspection-tests-" + Guid.NewGuid().ToString("N"));
        protected string Shown;

        protected PhoneTest(ApiFixture api)
        {
            Api = api;
            // Must be set before Restart so the app finds its data folder on start.
            Environment.SetEnvironmentVariable("SHOPINSPECTION_DATA", DataFolder);
            Restart();
        }

        // A new start of the app on the same tablet: the app's static state is gone, its data folder stays.
        protected void Restart()
        {
            UiLoop.Reset();
            // Popups are removed top first, without animation, so none survives into the next
            // start.
            foreach (var popup in PopupNavigation.Instance.PopupStack.Reverse())
                PopupNavigation.Instance.RemovePageAsync(popup, false);
            // Re-runs the static initializers of Constants to put back its start-up values.
            typeof(Constants).TypeInitializer.Invoke(null, null);
            Constants.CurrentInspection = null;
            Constants.MainTabbedPage = null;
            Shown = Phone.Start();
        }

        protected string Do(params string[] commands)
        {
            // Shown keeps only the screen after the last command.
            foreach (var command in commands)
                Shown = Phone.Run(command);
            return Shown;
        }

        protected string Screen() => Do("screen");

        protected void Login(string user = "jsmith", string password = "shop123")
        {
            Do("pick \"Select Shop\" Phoenix", "type Username " + user, "type Password " + password, "tap Login");
        }
    }
}
