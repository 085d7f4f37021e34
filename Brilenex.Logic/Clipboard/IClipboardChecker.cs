/*
 * Contract for starting and stopping clipboard checking and skipping the next change.
 */
using System.Threading.Tasks;

namespace Brilenex.Logic.Clipboard
{
	public interface IClipboardChecker
	{
		void Start();
		void Stop();
		Task SkipNextChangeAsync();
	}
}
