namespace JalbeVan 
{

	public enum Types
	{
		Default=0,
		VertScrollIndexer=1,
		ChooserItem=2,
		OutlookContact=3,
		OutlookContactPhoneNumber=4,
		StartHere=10000
	}
}
