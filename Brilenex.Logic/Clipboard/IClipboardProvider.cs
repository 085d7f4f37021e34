/*
 * Contract for testing for, reading and writing clipboard text.
 */
namespace Brilenex.Logic.Clipboard
{
	public interface IClipboardProvider
	{
		bool ContainsText();
		string GetText();

		void SetText(string text);
	}
}
