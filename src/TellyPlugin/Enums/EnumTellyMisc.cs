namespace TellyPlugin
{
	/// <summary>
	/// Nothing is 0, the value an unassigned field holds.
	/// </summary>
	public enum SettingsScreenMode
	{
		Nothing,
		Main,
		SpeedDial,
		History,
		Contacts,
		VoiceMail,
		Keypad,
		Theme,
		Ringtones,
		Keyguard,
		Register,
		ExitSettings,
		ExitSettingsAndGoToCallHistory
	}

	public enum PhoneCallEventType
	{
		IncomingCall=0,
		OutgoingCallDefined=1, // Call has Phone number, but only PCET_CallConnected when call is actually Connected
		OutgoingCallConnecting=2, 
		CallConnected=3,
		Idle = 4

	} 

	public enum RingingActions
	{
		Answer=0,
		Ignore=1
	}


	
	/// <summary>
	/// The explicit values keep each number fixed if members are reordered.
	/// </summary>
	public enum CallHistoryItemType
	{
		Incoming = 0,
		Outgoing = 1,
		Missed= 2
	}

}
