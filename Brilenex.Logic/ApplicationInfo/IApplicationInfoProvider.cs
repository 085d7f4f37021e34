/*
 * Contracts for reading the application name, version, version info and location, and for getting
 * the entry assembly as the COM _Assembly interface.
 */
using System.Runtime.InteropServices;
using Brilenex.Analytics.Providers;
using Brilenex.Framework.Providers;
using Brilenex.Framework.Versions;

namespace Brilenex.Logic.ApplicationInfo
{
	public interface IApplicationInfoProvider : IAppNameProvider, IAppVersionProvider
	{
		VersionInfo GetVersionInfo();
		string GetLocation();
	}

	public interface IEntryAssemblyProvider
	{
		_Assembly Get();
	}
}
