/*
 * Tap outcomes valued 0 to 3, with StartHere at 10000.
 */
namespace JalbeVan
{
	public enum TapType
	{
		Nothing = 0,
		Default = 1,
		InEmptySpace = 2,
		Keyboard = 3,
		StartHere = 10000
	}
}
