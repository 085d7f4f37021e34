/*
 * Contract for parsing a read-only collection of command-line arguments, synchronously or
 * asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brilenex.Logic.CommandLine
{
	public interface ICommandLineParametersParser
	{
		void Parse(IReadOnlyCollection<string> args);
		Task ParseAsync(IReadOnlyCollection<string> args);
	}
}
