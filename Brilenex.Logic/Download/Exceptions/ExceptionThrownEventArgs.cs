using System;

namespace Brilenex.Logic.Download.Exceptions
{
	/// <summary>
	/// Carries an exception reported by a running download.
	/// </summary>
	public class ExceptionThrownEventArgs : EventArgs
	{
		public ExceptionThrownEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; }
	}
}
