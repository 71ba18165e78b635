/*
 * Call status screen modes. The voice-mail modes follow Ringing as 5 to 8.
 */
namespace TellyPlugin
{
	public enum CallStatusMode
	{
		Nothing,
		Confirming,
		Connecting,
		Talking,
		Ringing,

		VMConnecting,
		VMMainMenu,
		VMListening,
		VMManual
	}
}
