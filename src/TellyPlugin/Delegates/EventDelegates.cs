/*
 * Callback signatures for the phone plugin's screens: speed dial, calls, ringing, confirmation,
 * settings, keypad and nag screen. Most take one argument object, and the rest take a bool, an
 * enum value or nothing.
 */
namespace TellyPlugin
{
	public delegate void SpeedDialScreenCloseEventDelegate(SpeedDialScreenCloseEventArgs sdscea);
	public delegate void PhoneCallsEventDelegate(PhoneCallsEventArgs pcea);
	public delegate void MakeACallDelegate(MakeACallArgs mca);
	public delegate void RingingScreenActionDelegate(RingingActions action);
	/// <summary>
	/// Carries only whether the window closed with OK.
	/// </summary>
	public delegate void ConfirmWindowCloseDelegate(bool OK);
	public delegate void GoToSettingsScreenDelegate(GoToSettingsScreenArgs gtsca);
	public delegate void CallStatusScreenOpeningDelegate();
	public delegate void CallStatusScreenClosingDelegate();
	public delegate void KeyPadEventDelegate(KeyPadArgs kpa);
	public delegate void SaveSpeedDialListDelegate();
	public delegate void SettingsButtonPressedDelegate();
	public delegate void SettingsChangedDelegate(TellyTapTypes ID);
	public delegate void ExitSettingsDelegate(bool ForceCallHistory);
	public delegate void NagScreenClosedDelegate();
}
