/*
 * Per-category base offsets spaced 1000 apart; Strings and Integers both use 0.
 */
namespace JalbeVan
{
	public enum ResourceOffsets
	{
			Strings = 0,
			Bitmaps = 1000,
			SubBitmaps = 2000,
			Fonts = 3000,
			Locations = 4000,
			Sizes = 5000,
			Colors = 6000,
			Integers = 0
	}
}
