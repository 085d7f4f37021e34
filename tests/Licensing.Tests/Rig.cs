using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using AnalyticsTrackers;
using Brilenex.Analytics.Providers;
using Brilenex.Apis;
using Brilenex.Framework;
using Brilenex.Growth;
using Brilenex.Growth.Analytics;
using Brilenex.Growth.Audience;
using Brilenex.Growth.Checkers;
using Brilenex.Growth.Hypotheses.Abstract.MostlyUsed;
using Brilenex.Growth.Settings;
using Brilenex.Identification;
using Brilenex.InApps.Paddle.LicenseChecker;
using Brilenex.InApps.Paddle.SubscriptionPrice;
using Brilenex.Logic.Dispatcher;
using Brilenex.Logic.InApps;
using Brilenex.Logic.InApps.Checkers;
using Brilenex.OperatingSystem.IO;
using Brilenex.OperatingSystem.Process;
using Brilenex.OperatingSystem.Registry;
using Brilenex.Providers;
using Brilenex.Settings;
using Brilenex.Settings.IsFirstRun;
using Microsoft.Win32;
using Newtonsoft.Json;
using Paddle.Apis;
using StandIn;
using Xunit;

// Each rig points the process's app-data folders and https proxy at its own temp folder and server.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Licensing.Tests
{
    /// <summary>
    /// The licensing, growth and price chains as the program joins them, over a stand-in server, temp folders,
    /// an in-memory registry and log-file analytics.
    /// </summary>
    public sealed class Rig : IDisposable
    {
        /// <summary>
        /// Calls through this base URL fault instead of getting an answer.
        /// </summary>
        public const string Unreachable = "http://127.0.0.1:1/";

        private readonly Lazy<LicensingService> _licensing;

        public Rig()
        {
            // A unique folder per rig keeps settings, logs and served files apart between tests.
            Folder = Path.Combine(Path.GetTempPath(), "licensing-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "web"));
            Server = new StandInServer(Path.Combine(Folder, "web"));
            // The XDG variables move the config and data folders into the rig's folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "data"));
            // HTTPS calls go through the rig's server, while no_proxy keeps direct loopback calls,
            // including Unreachable, off the proxy.
            Environment.SetEnvironmentVariable("https_proxy", Server.BaseUrl);
            Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1,localhost");
            // Default country answer; a test may serve another.
            Serve("user/country", "{\"code\":\"FR\"}");

            // All three trackers append to one log, which Events reads back.
            var log = Path.Combine(Folder, "events.log");
            Analytics = new LoggingAnalyticsTracker(log);
            Amplitude = new LoggingAmplitudeTracker(log);
            ClientTracker = new LoggingClientTracker(log);
            ClientId = new ClientIdProvider(Registry, new NoHardware());
            Api = new BrilenexApiClient(new HttpClient(), "1.0", Server.BaseUrl, 10);
            AppSettings = new AppSettingsProvider(new OldSettingsProvider(), new FileProvider(), new DirectoryProvider());
            FirstRun = new IsFirstRunProvider(AppSettings);
            // Lazy, so the no-license checker and the tests share one service that is made only
            // when needed; Dispose waits only if it was.
            _licensing = new Lazy<LicensingService>(() => Licensing(Server.BaseUrl));
        }

        public string Folder { get; }
        public StandInServer Server { get; }
        public MemoryRegistry Registry { get; } = new MemoryRegistry();
        public LoggingAnalyticsTracker Analytics { get; }
        public LoggingAmplitudeTracker Amplitude { get; }
        public LoggingClientTracker ClientTracker { get; }
        public IClientIdProvider ClientId { get; }
        public BrilenexApiClient Api { get; }
        public AppSettingsProvider AppSettings { get; }
        public IsFirstRunProvider FirstRun { get; }
        public string AppData => new DirectoryProvider().GetAppDataFolder();

        /// <summary>
        /// An empty string when nothing has been logged yet.
        /// </summary>
        public string Events => File.Exists(Path.Combine(Folder, "events.log")) ? File.ReadAllText(Path.Combine(Folder, "events.log")) : "";

        public void Serve(string path, string content)
        {
            // The path may contain slashes; the folders are created under web.
            var file = Path.Combine(Folder, "web", path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
        }

        /// <summary>
        /// The request path is compared exactly, without the query.
        /// </summary>
        public RecordedRequest[] Requests(string path) => Server.Requests.Where(r => r.Path == path).ToArray();

        /// <summary>
        /// Backend experiment answer: active, with groups listed in this order over 0..99 (the first listed wins).
        /// </summary>
        public static string Experiment(string first, string second) => JsonConvert.SerializeObject(new
        {
            isActive = true,
            data = JsonConvert.SerializeObject(new
            {
                IntervalStart = 0, IntervalEnd = 99,
                Groups = new[] { new { Name = first, From = 0, To = 99 }, new { Name = second, From = 0, To = 1 } }
            })
        });

        /// <summary>
        /// The cache is encrypted with the given client id, so another id reads a status stored for
        /// this rig differently.
        /// </summary>
        public IInAppProductLicenseChecker LicenseChecker(string apiBaseUrl, IClientIdProvider clientId = null) =>
            new CachingInAppProductLicenseChecker(
                new PaddleInAppProductLicenseChecker(new BrilenexApiClient(new HttpClient(), "1.0", apiBaseUrl, 10).LicenseApi),
                new UserSettingsCryptoProductsCache(new StatusEncryptor(clientId ?? ClientId), AppSettings));

        public LicensingService Licensing(string apiBaseUrl) =>
            new LicensingService(LicenseChecker(apiBaseUrl), ClientId, new InlineDispatcher(), Amplitude);

        public LicensingService Licensing() => _licensing.Value;

        public GrowthProvider Growth()
        {
            var analytics = new GrowthAnalytics(Analytics, Amplitude);
            var state = new GrowthStateChecker(Api.ExperimentApi);
            var country = new ClientCountryProvider(Api.CountryCodeApi, new MyIpApi(), new SystemClock());
            // One object serves as every checker factory the builder takes.
            var f = new CheckerFactories(new AudienceGroupsDivider(ClientId), state, analytics, country, FirstRun, _licensing);
            return new GrowthProvider(new GrowthSettingsProvider(), new DirectoryProvider(), new HypothesisCheckerBuilder(f, f, f, f, f),
                analytics, state, new FileProvider(), new GrowthTokensChecker());
        }

        public SubscriptionPriceProvider Prices()
        {
            var growth = Growth();
            var paddle = new PaddleApiClient(new HttpClient(), Server.BaseUrl + "paddle/v2/", Server.BaseUrl + "paddle/v3/");
            // The price service and the provider share one growth provider, so they see the same
            // group.
            return new SubscriptionPriceProvider(new PaddleSubscriptionPriceService(paddle.PriceApi, growth), growth);
        }

        public void Dispose()
        {
            // The lazily made service's first check saves the unpaid status; let it land before the folder goes.
            if (_licensing.IsValueCreated)
            {
                // Wait up to 5 s for settings.json to appear under config.
                System.Threading.SpinWait.SpinUntil(() => Directory.Exists(Path.Combine(Folder, "config")) &&
                    Directory.GetFiles(Path.Combine(Folder, "config"), "settings.json", SearchOption.AllDirectories).Any(), 5000);
            }

            Server.Dispose();
            // If a file is still held, the folder is left behind rather than failing the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// The container's typed factories for the growth checkers, as the host's DI would hand them in.
    /// </summary>
    public sealed class CheckerFactories :
        TwoCustomGroupsHypothesisChecker.IFactory, SegmentTwoCustomGroupsHypothesisChecker.IFactory,
        TwoCustomGroupsWhenIsFirstHypothesisChecker.IFactory, TwoCustomGroupsWhenNoLicenseHypothesisChecker.IFactory,
        TwoCustomGroupsIsFirstWithDeLocationHypothesisChecker.IFactory, TwoCustomGroupsIsFirstWithoutDeLocationHypothesisChecker.IFactory
    {
        private readonly IAudienceGroupsDivider _divider;
        private readonly IGrowthStateChecker _state;
        private readonly IGrowthAnalytics _analytics;
        private readonly IClientCountryProvider _country;
        private readonly IIsFirstRunProvider _firstRun;
        private readonly Lazy<LicensingService> _licensing;

        public CheckerFactories(IAudienceGroupsDivider divider, IGrowthStateChecker state, IGrowthAnalytics analytics,
            IClientCountryProvider country, IIsFirstRunProvider firstRun, Lazy<LicensingService> licensing)
        {
            _divider = divider;
            _state = state;
            _analytics = analytics;
            _country = country;
            _firstRun = firstRun;
            _licensing = licensing;
        }

        TwoCustomGroupsHypothesisChecker TwoCustomGroupsHypothesisChecker.IFactory.Create(string id) => new(id, this);
        SegmentTwoCustomGroupsHypothesisChecker SegmentTwoCustomGroupsHypothesisChecker.IFactory.Create(string id) => new(id, _divider, _state, _analytics);
        TwoCustomGroupsWhenIsFirstHypothesisChecker TwoCustomGroupsWhenIsFirstHypothesisChecker.IFactory.Create(string id) => new(id, _firstRun, this);
        /// <summary>
        /// The licensing service is created only when a no-license checker is built.
        /// </summary>
        TwoCustomGroupsWhenNoLicenseHypothesisChecker TwoCustomGroupsWhenNoLicenseHypothesisChecker.IFactory.Create(string id) => new(id, this, _licensing.Value);
        TwoCustomGroupsIsFirstWithDeLocationHypothesisChecker TwoCustomGroupsIsFirstWithDeLocationHypothesisChecker.IFactory.Create(string id) => new(id, _country, _firstRun, this);
        TwoCustomGroupsIsFirstWithoutDeLocationHypothesisChecker TwoCustomGroupsIsFirstWithoutDeLocationHypothesisChecker.IFactory.Create(string id) => new(id, _country, _firstRun, this);
    }

    public sealed class MemoryRegistry : IRegistryProvider
    {
        /// <summary>
        /// Keys are "keyName\valueName"; the lock covers background checks that use the registry at
        /// the same time as the test.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public TryGetResult<string> TryGetValue(string keyName, string valueName) => TryGetValue<string>(keyName, valueName);

        public TryGetResult<T> TryGetValue<T>(string keyName, string valueName)
        {
            lock (_values)
            {
                // A value stored under another type makes the cast throw.
                return _values.TryGetValue(keyName + "\\" + valueName, out var value) ? TryGetResult.Found((T)value) : TryGetResult.NotFound<T>();
            }
        }

        public TryResult TrySetValue(string keyName, string valueName, object value, RegistryValueKind valueKind = RegistryValueKind.Unknown)
        {
            lock (_values)
            {
                _values[keyName + "\\" + valueName] = value;
            }

            return TryResult.Success;
        }

        public TryResult TryDeleteValue(string keyName, string valueName, bool throwOnMissingValue)
        {
            lock (_values)
            {
                _values.Remove(keyName + "\\" + valueName);
            }

            return TryResult.Success;
        }
    }

    /// <summary>
    /// No hardware data: the client id is a random Guid kept in the registry.
    /// </summary>
    public sealed class NoHardware : IHardwareParametersService
    {
        /// <summary>
        /// One empty string for each requested property.
        /// </summary>
        public IEnumerable<string> GetHardwareParameters(string wmiClassName, string[] propertyNames) => propertyNames.Select(_ => "");
    }

    public sealed class InlineDispatcher : IDispatcherHelper
    {
        public System.Windows.Threading.Dispatcher UIDispatcher => null;

        /// <summary>
        /// Actions run at once on the calling thread; RunAsync returns null, so no caller gets an
        /// operation to await.
        /// </summary>
        public void CheckBeginInvokeOnUI(Action action) => action();

        public System.Windows.Threading.DispatcherOperation RunAsync(Action action)
        {
            action();
            return null;
        }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// Records what the shell would open instead of starting a browser.
    /// </summary>
    public sealed class RecordingRunner : IProcessRunner
    {
        public List<ProcessStartInfo> Started { get; } = new List<ProcessStartInfo>();

        public Process Start(ProcessStartInfo startInfo)
        {
            Started.Add(startInfo);
            // No process is returned, so callers have nothing to wait on.
            return null;
        }
    }
}
