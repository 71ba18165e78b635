/*
 * Seven speed dial configuration screen modes, valued 0 to 6.
 */
namespace TellyPlugin
{
	public enum SpeedDialConfigScreenModes
	{
		SelectList,
		AddList,
		AddEntry,
		EditList,
		ConfirmDeleteList,
		ConfirmDeleteEntry,
		TestScreen
	}
}
