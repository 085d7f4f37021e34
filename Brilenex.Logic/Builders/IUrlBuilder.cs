/*
 * Contract that produces the support URL as a string.
 */
namespace Brilenex.Logic.Builders
{
	public interface IUrlBuilder
	{
		string GetSupportUrl();
	}
}
