namespace TellyPlugin
{
	// String table ids of a theme DLL that say what it is
	public enum ThemeIDInts
	{
		NAME = 1,	// the theme's name
		/// <summary>
		/// Lets a theme DLL be identified as a Telly theme.
		/// </summary>
		TYPE = 2,	// 100 for a Telly theme
	}
}
