/*
 * Two-valued switches for notifying and tracking; the first member of each is the default value.
 */
namespace Brilenex.Logic.Exceptions.Models
{
	public enum NotificationMode
	{
		Notify,
		Suppress
	}

	public enum TrackingMode
	{
		Enabled,
		Disabled
	}
}
