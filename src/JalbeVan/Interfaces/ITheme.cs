namespace JalbeVan 
{
	using System;

	/// <summary>
	/// Summary description for ITheme.
	/// </summary>	
	
	public interface ITheme
	{
		ThemeElement ThemeElement(int rt);
		ButtonThemeElement ButtonThemeElement(int rt);		
		int Count { get;}
		IThemeElement IThemeElementByIndex(int index);
		void AddElement(Object te);
		PelrorenPagesManager PelrorenPagesManager{get;}
	}
}
