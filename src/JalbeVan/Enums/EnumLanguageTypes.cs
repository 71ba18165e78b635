namespace JalbeVan
{
	/// <summary>
	/// Summary description for EnumLanguageTypes.
	/// </summary>
	public enum LanguageTypes
	{
		/// <summary>
		/// English is 0 and the only member, so every default value is English.
		/// </summary>
		English
	}
}
