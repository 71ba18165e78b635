namespace JalbeVan
{
	/// <summary>
	/// AlphaBarVertLetter is 0, the value an unassigned field holds.
	/// </summary>
	public enum SayHintTypes
	{
		AlphaBarVertLetter, // for large alpha bar (thumb reside in it and jog to letters)
		AlphaBarHorizLetter, // for small alpha bar
		Other // for calling someone's attention from list
	}
}
