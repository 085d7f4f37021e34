/*
 * Two event sources; CollectionsMenu is zero and CollectionsAdd is one by default.
 */
namespace Brilenex.Logic.Analytics.Enums
{
	public enum CollectionEventSourceEnum
	{
		CollectionsMenu,
		CollectionsAdd
	}
}
