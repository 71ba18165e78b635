/*
 * Three press-and-hold responses, valued 0 to 2 in declared order.
 */
namespace JalbeVan
{
	public enum ItemPressAndHoldAction
	{
		Nothing,
		SignalPressAndHold,
		SignalTap
	}
}
