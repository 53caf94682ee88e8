/*
 * Slot type holding SimpleItem, used by SimpleItemSlotContainer.
 */
namespace BattleRoyaleTycoon
{
	public class SimpleSlot : ItemSlot<SimpleItem>
	{
		public SimpleSlot()
		{
		}
	}
}
