/*
 * Contract with a single parameterless Initialize setup call.
 */
namespace Brilenex.Logic.Exceptions
{
	public interface IGlobalExceptionHandler
	{
		void Initialize();
	}
}
