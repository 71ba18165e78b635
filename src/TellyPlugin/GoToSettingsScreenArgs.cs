/*
 * Holds one settings screen mode, passed in through the constructor.
 */
namespace TellyPlugin
{
	public class GoToSettingsScreenArgs
	{
		public SettingsScreenMode Mode;

		public GoToSettingsScreenArgs( SettingsScreenMode mode )
		{
			Mode = mode;
		}
	}
}
