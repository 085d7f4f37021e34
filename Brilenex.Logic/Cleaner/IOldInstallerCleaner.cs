/*
 * Contract for an awaitable cleanup step with no inputs or result.
 */
using System.Threading.Tasks;

namespace Brilenex.Logic.Cleaner
{
	public interface IOldInstallerCleaner
	{
		Task ExecuteAsync();
	}
}
