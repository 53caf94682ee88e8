/*
 * Item type held in SimpleSlot, built from a Park.Item.
 */
namespace BattleRoyaleTycoon
{
	public class SimpleItem : ItemBase
	{
		public SimpleItem(Park.Item parkItem) : base(parkItem)
		{
		}
	}
}
