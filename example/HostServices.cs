using System;
using System.Net;
using System.Reflection;
using System.Windows.Threading;
using Brilenex.Framework.Providers;
using Brilenex.Logic.Dispatcher;
using Brilenex.MediaSources.HttpProvider;

namespace Example
{
    /// <summary>
    /// A console has no UI thread: work meant for it runs at once on the calling thread.
    /// </summary>
    internal sealed class ConsoleDispatcherHelper : IDispatcherHelper
    {
        public Dispatcher UIDispatcher => null;

        public void CheckBeginInvokeOnUI(Action action)
        {
            action();
        }

        public DispatcherOperation RunAsync(Action action)
        {
            action();
            return null;
        }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// The application's browser window is where cookies come from; the example has none.
    /// </summary>
    internal sealed class NoCookieProvider : ICookieProvider
    {
        public event EventHandler CookieCollectionChanged { add { } remove { } }

        public CookieCollection GetCookieCollection()
        {
            return new CookieCollection();
        }

        public bool IsContainCookiesWithDomain(string domain)
        {
            return false;
        }

        public string GetTempFilePathForCookiesByDomain(string domain)
        {
            return null;
        }
    }

    /// <summary>
    /// The version of the running program, as the application reports its own.
    /// </summary>
    internal sealed class AppVersionProvider : IAppVersionProvider
    {
        public string GetAppVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
