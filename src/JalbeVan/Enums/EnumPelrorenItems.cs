/*
 * The base item type codes are 0 to 5. The speed dial entry codes follow StartHere at 10000.
 */
namespace JalbeVan 
{

	public enum Types
	{
		Default=0,
		VertScrollIndexer=1,
		ChooserItem=2,
		OutlookContact=3,
		OutlookContactPhoneNumber=4,
		RegularList=5,
		StartHere=10000,
		SpeedDialEntry=10001,
		SpeedDialEntryAlt=10002
	}
}
