/*
 * Delegate type for events that pass the sender and an ExceptionThrownEventArgs.
 */
namespace Brilenex.Logic.Download.Exceptions
{
	public delegate void ExceptionThrownEventHandler(object sender, ExceptionThrownEventArgs args);
}
