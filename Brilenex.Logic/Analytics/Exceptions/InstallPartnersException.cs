/*
 * Exception type holding a message and optionally an inner exception; InstallPartnersProvider
 * wraps failed install sends in it.
 */
using System;

namespace Brilenex.Logic.Analytics.Exceptions
{
	public class InstallPartnersException : Exception
	{
		public InstallPartnersException(string message) : base(message)
		{

		}

		public InstallPartnersException(string message, Exception innerException) : base(message, innerException)
		{

		}
	}
}
